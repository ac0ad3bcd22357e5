-- The store: a table a model of src/App_Code/Model.cs. start.sh creates it when it is missing.
create table UserInfo (UserID integer primary key, UserName text unique, UserPwd text);
create table Product (ID integer primary key, Proname text, Proinfo text default '', ProUnit text default '', Thumbnails text default '',
  ShiPrice double default 0, LinPrice double default 0, Stock integer default 0, Allowed integer default 0, JisuanFs integer default 0);
-- ComType: 0 auction, 1 trial game. ComState: 1 running, 5 given up. LastUserID: the last bidder, the winner once over.
create table Compete (ID integer primary key, ShopId integer, ComType integer default 0, DepVal integer default 0, InitPrice double default 0,
  ComState integer default 1, EndTime datetime, LastUserID integer default 0, OrderID integer default 0);
create table CompeteHistory (ID integer primary key, CompeteID integer, UserID integer);
create table Cart (ID integer primary key, Cartid text, Username text, userid integer, Addtime datetime, Getip text, AllMoney double, Pronum integer);
create table CartPro (ID integer primary key, CartID integer, ProID integer, Pronum integer, Shijia double, AllMoney double, Danwei text,
  Proname text, Username text, Bindpro text, Addtime datetime, Orderid integer default 0);
create table OrderList (id integer primary key, OrderNo text, Userid integer, Receiver text, Reuser text, Rename text, Jiedao text, Email text,
  Phone text, ZipCode text, Mobile integer, MobileNum text, city text, Guojia text, Shengfen text, Chengshi text, Diqu text, Payment integer,
  Delivery integer, Deliverytime integer, Invoice text, Invoiceneeds integer, Outstock integer, Ordermessage text, Merchandiser text,
  Internalrecords text, IsCount integer, Ordersamount double, Receivablesamount double, Specifiedprice double, Freight double, Developedvotes integer,
  OrderStatus integer, Paymentstatus integer, StateLogistics integer, Signed integer, Settle integer, Aside integer, Suspended integer,
  Ordertype integer, AddTime datetime, AddUser text, Integral integer, Freight_remark text, Balance_remark text);
create table PayPlat (PayPlatID integer primary key, PayPlatName text);
create table Delivier (id integer primary key, deliname text, delitype double);
-- CardState 2: active until CircumscribeTime. iscount: the discount, amount x (1 - iscount).
create table Card (Card_ID integer primary key, UserID integer, CardState integer, CircumscribeTime datetime, VIPType integer);
create table CardType (ID integer primary key, typename text, iscount double);
create table UserRecei (ID integer primary key, UserID integer, ReceivName text, Provinces text, Street text, Email text, phone text,
  MobileNum text, Zipcode text, isDefault integer default 0);
