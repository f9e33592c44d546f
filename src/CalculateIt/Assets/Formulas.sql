CREATE TABLE DBVersion(Version TEXT);
INSERT INTO DBVersion VALUES('1.0.6.0');
CREATE TABLE XCategory(C_Id INTEGER PRIMARY KEY,C_Name TEXT,C_Description TEXT,C_ParentId INTEGER,C_System INTEGER);
INSERT INTO XCategory VALUES
(1,'Geometry','Shapes and solids',0,1),
(2,'Finance','Interest and loans',0,1),
(3,'Conversions','Units of measure',0,1),
(4,'Areas','Areas of flat shapes',1,1),
(5,'Volumes','Volumes of solids',1,1);
CREATE TABLE Formulas(F_Id INTEGER PRIMARY KEY,F_Name TEXT,F_Formula TEXT,F_Description TEXT,F_System INTEGER);
INSERT INTO Formulas VALUES
(1,'Hypotenuse','sqrt(({0})^2+({1})^2)','Long side of a right triangle: c = sqrt(a^2 + b^2)',1),
(2,'Circle Area','pi*({0})^2','A = pi r^2',1),
(3,'Rectangle Area','({0})*({1})','A = length x width',1),
(4,'Trapezoid Area','(({0})+({1}))*({2})/2','A = (a + b) h / 2',1),
(5,'Triangle Area','({0})*({1})/2','A = base x height / 2',1),
(6,'Cone Volume','pi*({0})^2*({1})/3','V = pi r^2 h / 3',1),
(7,'Cylinder Volume','pi*({0})^2*({1})','V = pi r^2 h',1),
(8,'Sphere Volume','4*pi*({0})^3/3','V = 4 pi r^3 / 3',1),
(9,'Compound Interest','({0})*(1+({1})/100)^({2})','Amount after yearly compounding: P (1 + r/100)^n',1),
(10,'Loan Payment','({0})*({1})/(1200*(1-((1+({1})/1200)^(-({2})))))','Monthly payment of a loan at a yearly rate over a number of months',1),
(11,'Simple Interest','({0})*({1})*({2})/100','Interest earned: P r t / 100',1),
(12,'Celsius to Fahrenheit','({0})*9/5+32','F = C x 9/5 + 32',1),
(13,'Fahrenheit to Celsius','(({0})-32)*5/9','C = (F - 32) x 5/9',1),
(14,'Kilometres to Miles','({0})/1.609344','1 mile = 1.609344 km',1),
(15,'Miles to Kilometres','({0})*1.609344','1 mile = 1.609344 km',1);
CREATE TABLE Parameters(P_Id INTEGER PRIMARY KEY,P_Name TEXT,P_Type TEXT,P_Description TEXT,P_Index INTEGER,F_Id INTEGER);
INSERT INTO Parameters VALUES
(1,'Side A','NUMERIC','First short side',1,1),
(2,'Side B','NUMERIC','Second short side',2,1),
(3,'Radius','NUMERIC','Radius',1,2),
(4,'Length','NUMERIC','Length',1,3),
(5,'Width','NUMERIC','Width',2,3),
(6,'Side A','NUMERIC','First parallel side',1,4),
(7,'Side B','NUMERIC','Second parallel side',2,4),
(8,'Height','NUMERIC','Distance between the parallel sides',3,4),
(9,'Base','NUMERIC','Base',1,5),
(10,'Height','NUMERIC','Height',2,5),
(11,'Radius','NUMERIC','Radius of the base',1,6),
(12,'Height','NUMERIC','Height',2,6),
(13,'Radius','NUMERIC','Radius',1,7),
(14,'Height','NUMERIC','Height',2,7),
(15,'Radius','NUMERIC','Radius',1,8),
(16,'Principal','NUMERIC','Starting amount',1,9),
(17,'Rate (%)','NUMERIC','Yearly interest rate',2,9),
(18,'Years','NUMERIC','Number of years',3,9),
(19,'Loan','NUMERIC','Amount borrowed',1,10),
(20,'Rate (%)','NUMERIC','Yearly interest rate',2,10),
(21,'Months','NUMERIC','Number of monthly payments',3,10),
(22,'Principal','NUMERIC','Starting amount',1,11),
(23,'Rate (%)','NUMERIC','Yearly interest rate',2,11),
(24,'Years','NUMERIC','Number of years',3,11),
(25,'Celsius','NUMERIC','Degrees Celsius',1,12),
(26,'Fahrenheit','NUMERIC','Degrees Fahrenheit',1,13),
(27,'Kilometres','NUMERIC','Kilometres',1,14),
(28,'Miles','NUMERIC','Miles',1,15);
CREATE TABLE FormulaXCategory(F_Id INTEGER,C_Id INTEGER);
INSERT INTO FormulaXCategory VALUES(1,1),(2,4),(3,4),(4,4),(5,4),(6,5),(7,5),(8,5),(9,2),(10,2),(11,2),(12,3),(13,3),(14,3),(15,3);
CREATE TABLE FormulaParameters(F_Id INTEGER,P_Id INTEGER);
INSERT INTO FormulaParameters SELECT F_Id,P_Id FROM Parameters;
