-- the tables behind Models/Model.ssdl and the two seeded logins; start.sh makes Database.db from it
CREATE TABLE Login (Id int PRIMARY KEY, name nvarchar, password nvarchar);
CREATE TABLE Record (billNo int PRIMARY KEY, orderNo nvarchar, shopName nvarchar, large int, small int, amount real, zone nvarchar, date nvarchar);
INSERT INTO Login VALUES (1, 'ak', 'ak123'), (2, 'user', 'user123');
