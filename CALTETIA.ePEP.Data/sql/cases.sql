-- Cases saved on the server (online mode), as the case procedures of the SQL Server stand-in
-- (stubs/SqlServer/Procedures.cs) keep them. Columns are named as the case's tables in CaseFile name
-- them; score card answers go to Case_Scorecard / Case_Scorecard_Answer of schema.sql.

-- Step 1 (case information) and step 2 (energy systems: 1 ticked, 0 not) of each case.
CREATE TABLE Case_Information (
    CaseID INT PRIMARY KEY,
    ToolID INT NOT NULL,
    Username NVARCHAR(100),
    ReadOnly INT NOT NULL DEFAULT 0,
    CaseName NVARCHAR(100),
    Company NVARCHAR(100),
    StateRegion INT,
    County INT,
    IndustryID INT,
    ClimateZone NVARCHAR(10),
    ContactName NVARCHAR(100),
    ContactEmail NVARCHAR(100),
    CombinedHeatAndPower INT,
    CompressedAir INT,
    ElectrochemicalProcesses INT,
    FansAndBlowers INT,
    IndustrialFacilities INT,
    MaterialsHandling INT,
    MaterialsProcessing INT,
    ProcessCooling INT,
    ProcessHeating INT,
    Pumps INT,
    SteamGenerationEquipment INT,
    Other INT
);

-- Step 4.
CREATE TABLE Case_Production_Stream (
    CaseID INT NOT NULL,
    ToolID INT,
    CaseProductionStreamID INT NOT NULL,
    ProductionStreamName NVARCHAR(100),
    ProductName NVARCHAR(100),
    AverageQuantity FLOAT,
    Units NVARCHAR(50),
    PeriodID INT,
    PercentConsumption FLOAT
);

-- Step 5.
CREATE TABLE Case_Energy_Stream (
    CaseID INT NOT NULL,
    ToolID INT,
    CaseEnergyStreamID INT NOT NULL,
    EnergyStreamTypeID INT,
    EnergyStreamName NVARCHAR(100),
    UsePerPeriod FLOAT,
    UsePerPeriodUnitID INT,
    Period INT,
    CostPerPeriod FLOAT,
    CostPerPeriodUnitID INT,
    SourceEnergyFactor FLOAT,
    FuelType INT,
    HeatingValue FLOAT,
    HeatingValueUnitID INT,
    SteamTemperature FLOAT,
    SteamTemperatureUnitID INT,
    SteamPressure FLOAT,
    SteamPressureUnitID INT
);

-- Step 6: one row per energy stream, one column per energy use system.
CREATE TABLE Case_Energy_Distribution (
    CaseID INT NOT NULL,
    CaseEnergyStreamID INT NOT NULL,
    CaseEnergyStreamTypeID INT,
    CaseEnergyStreamName NVARCHAR(100),
    CombinedHeatAndPower FLOAT,
    CompressedAir FLOAT,
    ElectrochemicalProcesses FLOAT,
    FansAndBlowers FLOAT,
    IndustrialFacilities FLOAT,
    MaterialsHandling FLOAT,
    MaterialsProcessing FLOAT,
    ProcessCooling FLOAT,
    ProcessHeating FLOAT,
    SteamGeneration FLOAT,
    Pumps FLOAT,
    Other FLOAT,
    AnnualQuantityUnitID INT,
    TotalAnnualQuantity FLOAT,
    Period INT,
    UsePerPeriod FLOAT
);

-- Step 7: the savings opportunity (Ref_Answer 346 High, 347 Medium, 348 Low) picked for a system.
CREATE TABLE Case_Saving_Opportunity (
    CaseID INT NOT NULL,
    ToolID INT,
    EnergyUseSystemID INT,
    EnergyUseSystem NVARCHAR(100),
    SavingOpportunityScore INT
);

-- Quick-assessment accounts whose cases sp_User_Cases_XFER moves to a user.
CREATE TABLE QuickPEP_User (
    Username NVARCHAR(100) PRIMARY KEY,
    Pwd NVARCHAR(100) NOT NULL
);
