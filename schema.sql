CREATE TABLE t_Products (PID int PRIMARY KEY, ProductName nvarchar(256), ProductID int);
CREATE TABLE t_SalesForecast (PID int, WeekDate datetime, Quantity int);
