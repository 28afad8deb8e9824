-- Reference database of ePEP: the tables and columns the SQL text in CALTETIA.ePEP.Data names.
-- Ids are declared INT (System.Data.SQLite reads them as Int32) and decimals FLOAT.

CREATE TABLE Ref_State (
    State_ID INT PRIMARY KEY,
    State_Name NVARCHAR(50) NOT NULL,
    State_Abbr NVARCHAR(2) NOT NULL
);

CREATE TABLE Ref_County (
    County_ID INT PRIMARY KEY,
    State_ID INT NOT NULL REFERENCES Ref_State (State_ID),
    County_Name NVARCHAR(50) NOT NULL,
    Climate_Zone NVARCHAR(10)
);

CREATE TABLE Ref_Industry_Type (
    Industry_Type_ID INT PRIMARY KEY,
    Tool_ID INT NOT NULL,
    Name NVARCHAR(100) NOT NULL,
    Deleted DATETIME
);

CREATE TABLE Ref_Unit_Type (
    Unit_Type_ID INT PRIMARY KEY,
    Name NVARCHAR(50) NOT NULL
);

-- A value in a unit converts to its base unit as value * Base_Unit_Conversion + Base_Unit_Shift.
CREATE TABLE Ref_Unit (
    Unit_ID INT PRIMARY KEY,
    Tool_ID INT NOT NULL,
    Unit_Type_ID INT NOT NULL REFERENCES Ref_Unit_Type (Unit_Type_ID),
    Name NVARCHAR(50) NOT NULL,
    Long_Name NVARCHAR(100),
    Base_Unit_ID INT NOT NULL,
    Base_Unit_Conversion FLOAT NOT NULL,
    Base_Unit_Shift FLOAT NOT NULL DEFAULT 0,
    Deleted DATETIME
);

CREATE TABLE Ref_Fuel_Type (
    Fuel_Type_ID INT PRIMARY KEY,
    Tool_ID INT NOT NULL,
    Name NVARCHAR(50) NOT NULL,
    Long_Name NVARCHAR(100),
    Default_Unit_ID INT REFERENCES Ref_Unit (Unit_ID),
    Default_Heating_Value FLOAT,
    Heating_Value_Unit_ID INT REFERENCES Ref_Unit (Unit_ID),
    CO2_Savings_Factor FLOAT,
    CO2_Savings_Per_Unit_ID INT REFERENCES Ref_Unit (Unit_ID),
    i_Sort INT,
    Deleted DATETIME
);

-- Energy of a quantity of steam at a pressure and temperature on the table's grid.
CREATE TABLE Ref_Steam_Table (
    Steam_Pressure_Unit_ID INT NOT NULL,
    Steam_Pressure_Value FLOAT NOT NULL,
    Steam_Temperature_Unit_ID INT NOT NULL,
    Steam_Temperature_Value FLOAT NOT NULL,
    Steam_Energy_per_Quantity FLOAT NOT NULL,
    Steam_Energy_Unit_ID INT NOT NULL,
    Steam_Quantity_Unit_ID INT NOT NULL
);

CREATE TABLE Ref_Answer_Type (
    Answer_Type_ID INT PRIMARY KEY,
    Name NVARCHAR(50) NOT NULL
);

CREATE TABLE Ref_Answer (
    Answer_ID INT PRIMARY KEY,
    Tool_ID INT NOT NULL,
    Answer_Domain NVARCHAR(50) NOT NULL,
    Answer NVARCHAR(200) NOT NULL,
    Answer_Sequence INT,
    Deleted DATETIME
);

CREATE TABLE Ref_Answer_Alt_Text (
    Answer_ID INT NOT NULL REFERENCES Ref_Answer (Answer_ID),
    Culture_ID INT NOT NULL,
    Answer NVARCHAR(200) NOT NULL
);

CREATE TABLE Ref_Action (
    Action_ID INT PRIMARY KEY,
    Tool_ID INT NOT NULL,
    Action_Number NVARCHAR(10),
    Action_Title NVARCHAR(200) NOT NULL,
    Action_Description NVARCHAR(1000),
    Action_Category NVARCHAR(100),
    Action_URL NVARCHAR(200),
    Sequence INT,
    Deleted DATETIME
);

CREATE TABLE Scorecard (
    Scorecard_ID INT PRIMARY KEY,
    Tool_ID INT NOT NULL,
    Name NVARCHAR(100) NOT NULL,
    Sequence INT,
    Deleted DATETIME
);

CREATE TABLE Scorecard_Question (
    Scorecard_Question_ID INT PRIMARY KEY,
    Scorecard_ID INT NOT NULL REFERENCES Scorecard (Scorecard_ID),
    Question_Number FLOAT,
    Question NVARCHAR(1000) NOT NULL,
    Bound_Column_Name NVARCHAR(50),
    Answer_Type_ID INT NOT NULL REFERENCES Ref_Answer_Type (Answer_Type_ID),
    Answer_Domain NVARCHAR(50),
    Default_Value NVARCHAR(50),
    Possible_Score FLOAT,
    Has_Units INT NOT NULL DEFAULT 0,
    Deleted DATETIME
);

CREATE TABLE Scorecard_Question_Alt_Text (
    Scorecard_Question_ID INT NOT NULL REFERENCES Scorecard_Question (Scorecard_Question_ID),
    Culture_ID INT NOT NULL,
    Question_Number FLOAT,
    Question NVARCHAR(1000) NOT NULL
);

-- Points an answer earns: Answer_Value is the Ref_Answer ID picked, or 1 / 0 for Yes / No.
CREATE TABLE Scorecard_Answer_Score (
    Scorecard_Question_ID INT NOT NULL REFERENCES Scorecard_Question (Scorecard_Question_ID),
    Answer_Value INT NOT NULL,
    Score FLOAT,
    Reference_Only INT NOT NULL DEFAULT 0
);

-- Score bands of a score card: a score in [Low_Score, High_Score) gives the savings opportunity.
CREATE TABLE Scorecard_Score_Opportunity (
    Scorecard_ID INT NOT NULL,
    Savings_Opportunity_ID INT NOT NULL REFERENCES Ref_Answer (Answer_ID),
    Low_Score FLOAT NOT NULL,
    High_Score FLOAT NOT NULL
);

CREATE TABLE Scorecard_Score_Action (
    Scorecard_ID INT NOT NULL,
    Savings_Opportunity_ID INT NOT NULL,
    Action_ID INT NOT NULL REFERENCES Ref_Action (Action_ID)
);

-- Default share (percent) of an energy stream type that an industry uses in each energy use system.
CREATE TABLE Ref_Industry_Energy_Distribution (
    Industry_Energy_Distribution_ID INTEGER PRIMARY KEY,
    Tool_ID INT NOT NULL,
    Industry_Type_ID INT NOT NULL REFERENCES Ref_Industry_Type (Industry_Type_ID),
    Energy_Use_System_ID INT NOT NULL,
    Energy_Stream_Type_ID INT NOT NULL,
    Default_Usage_Percent FLOAT NOT NULL
);

-- The same shares, one row per industry and stream type, one column per energy use system.
CREATE VIEW Ref_Industry_Energy_Distribution_XTAB AS
SELECT Tool_ID, Industry_Type_ID, Energy_Stream_Type_ID,
    SUM(CASE Energy_Use_System_ID WHEN 2 THEN Default_Usage_Percent END) AS CombinedHeatAndPower,
    SUM(CASE Energy_Use_System_ID WHEN 3 THEN Default_Usage_Percent END) AS CompressedAir,
    SUM(CASE Energy_Use_System_ID WHEN 4 THEN Default_Usage_Percent END) AS ElectrochemicalProcesses,
    SUM(CASE Energy_Use_System_ID WHEN 6 THEN Default_Usage_Percent END) AS FansAndBlowers,
    SUM(CASE Energy_Use_System_ID WHEN 5 THEN Default_Usage_Percent END) AS IndustrialFacilities,
    SUM(CASE Energy_Use_System_ID WHEN 7 THEN Default_Usage_Percent END) AS MaterialsHandling,
    SUM(CASE Energy_Use_System_ID WHEN 8 THEN Default_Usage_Percent END) AS MaterialsProcessing,
    SUM(CASE Energy_Use_System_ID WHEN 13 THEN Default_Usage_Percent END) AS Other,
    SUM(CASE Energy_Use_System_ID WHEN 9 THEN Default_Usage_Percent END) AS ProcessCooling,
    SUM(CASE Energy_Use_System_ID WHEN 10 THEN Default_Usage_Percent END) AS ProcessHeating,
    SUM(CASE Energy_Use_System_ID WHEN 11 THEN Default_Usage_Percent END) AS Pumps,
    SUM(CASE Energy_Use_System_ID WHEN 12 THEN Default_Usage_Percent END) AS SteamGeneration
FROM Ref_Industry_Energy_Distribution
GROUP BY Tool_ID, Industry_Type_ID, Energy_Stream_Type_ID;

-- Percent of a system's energy an industry can save at each savings opportunity of the system's score card.
CREATE TABLE Ref_Industry_Savings_Potential (
    Industry_Type_ID INT NOT NULL REFERENCES Ref_Industry_Type (Industry_Type_ID),
    Energy_Use_System_ID INT NOT NULL,
    Scorecard_ID INT NOT NULL,
    Savings_Opportunity_ID INT NOT NULL,
    Potential_Savings FLOAT NOT NULL
);

CREATE VIEW vw_Industry_Savings_Potential AS
SELECT p.Industry_Type_ID AS IndustryID, p.Energy_Use_System_ID, o.Low_Score, o.High_Score,
    p.Potential_Savings AS PotentialSavings
FROM Ref_Industry_Savings_Potential p
JOIN Scorecard_Score_Opportunity o
    ON o.Scorecard_ID = p.Scorecard_ID AND o.Savings_Opportunity_ID = p.Savings_Opportunity_ID;

-- Answers of a case's score cards as the offline question query reads them.
CREATE TABLE Case_Scorecard (
    Case_Scorecard_ID INTEGER PRIMARY KEY,
    Case_ID INT NOT NULL,
    Scorecard_ID INT NOT NULL,
    Deleted DATETIME
);

CREATE TABLE Case_Scorecard_Answer (
    Case_Scorecard_ID INT NOT NULL REFERENCES Case_Scorecard (Case_Scorecard_ID),
    Scorecard_Question_ID INT NOT NULL,
    Answer_ID INT,
    Answer NVARCHAR(1000),
    Unit_ID INT
);
