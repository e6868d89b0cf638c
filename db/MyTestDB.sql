-- MyTestDB: the customers and orders that DBLayer reads. Run it in the database MyTestDB.
CREATE TABLE Customers (
    cust_id INT NOT NULL PRIMARY KEY,
    cust_name NVARCHAR(50) NOT NULL
)
GO
CREATE TABLE Orders (
    order_id INT NOT NULL PRIMARY KEY,
    cust_id INT NOT NULL REFERENCES Customers (cust_id),
    order_date DATE NOT NULL
)
GO
INSERT INTO Customers (cust_id, cust_name) VALUES
    (1, 'Alice Archer'),
    (2, 'Bob Baker'),
    (3, 'Carol Cooper'),
    (4, 'Dan Draper')
GO
INSERT INTO Orders (order_id, cust_id, order_date) VALUES
    (101, 1, '2026-01-05'),
    (102, 1, '2026-02-11'),
    (103, 2, '2026-03-20'),
    (104, 3, '2026-04-02'),
    (105, 3, '2026-05-17'),
    (106, 3, '2026-06-30')
GO
CREATE PROCEDURE GetCustomers
AS
    SELECT cust_id, cust_name FROM Customers
GO
CREATE PROCEDURE GetOrders @cust_id INT
AS
    SELECT order_id, order_date FROM Orders WHERE cust_id = @cust_id
GO
