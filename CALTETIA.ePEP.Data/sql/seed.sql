-- Reference data of ePEP (tool 4): a small plausible set holding every ID, tag and name the code tests for.

INSERT INTO Ref_State (State_ID, State_Name, State_Abbr) VALUES
    (1, 'California', 'CA'), (2, 'Georgia', 'GA'), (3, 'Ohio', 'OH'), (4, 'Texas', 'TX');

INSERT INTO Ref_County (County_ID, State_ID, County_Name, Climate_Zone) VALUES
    (101, 1, 'Fresno', '3B'), (102, 1, 'Los Angeles', '3B'), (103, 1, 'Sacramento', '3B'),
    (201, 2, 'Fulton', '3A'), (202, 2, 'Chatham', '2A'),
    (301, 3, 'Cuyahoga', '5A'), (302, 3, 'Franklin', '4A'), (303, 3, 'Hamilton', '4A'),
    (401, 4, 'Harris', '2A'), (402, 4, 'Dallas', '3A'), (403, 4, 'El Paso', '3B');

INSERT INTO Ref_Industry_Type (Industry_Type_ID, Tool_ID, Name, Deleted) VALUES
    (1, 4, 'Chemicals', NULL), (2, 4, 'Food and beverage', NULL), (3, 4, 'Forest products', NULL),
    (4, 4, 'Glass', NULL), (5, 4, 'Metal casting', NULL), (6, 4, 'Petroleum refining', NULL),
    (7, 4, 'Steel', NULL), (8, 4, 'Textiles', '2010-01-01');

INSERT INTO Ref_Unit_Type (Unit_Type_ID, Name) VALUES
    (1, 'Electricity'), (2, 'Fuel'), (3, 'SteamUnit'), (4, 'Period'), (5, 'Cost'),
    (6, 'HeatingValue'), (7, 'Temperature'), (8, 'Pressure'), (9, 'Mass');

-- Unit 76 (MMBtu) is the base energy unit; fuel volumes and masses keep their own base units.
INSERT INTO Ref_Unit (Unit_ID, Tool_ID, Unit_Type_ID, Name, Long_Name, Base_Unit_ID, Base_Unit_Conversion, Base_Unit_Shift) VALUES
    (61, 4, 4, 'year', 'per year', 61, 1, 0),
    (62, 4, 4, 'month', 'per month', 61, 12, 0),
    (63, 4, 4, 'week', 'per week', 61, 52, 0),
    (64, 4, 4, 'day', 'per day', 61, 365, 0),
    (66, 4, 5, '$', 'US dollars', 66, 1, 0),
    (71, 4, 1, 'kWh', 'kilowatt-hours', 76, 0.003412, 0),
    (72, 4, 1, 'MWh', 'megawatt-hours', 76, 3.412, 0),
    (73, 4, 1, 'MMBtu', 'million Btu', 76, 1, 0),
    (76, 4, 2, 'MMBtu', 'million Btu', 76, 1, 0),
    (77, 4, 2, 'therm', 'therms', 76, 0.1, 0),
    (79, 4, 2, 'cf', 'cubic feet', 79, 1, 0),
    (80, 4, 2, 'ccf', 'hundred cubic feet', 79, 100, 0),
    (81, 4, 2, 'Mcf', 'thousand cubic feet', 79, 1000, 0),
    (82, 4, 2, 'gal', 'US gallons', 82, 1, 0),
    (83, 4, 2, 'ton', 'short tons', 83, 1, 0),
    (84, 4, 3, 'lb', 'pounds of steam', 84, 1, 0),
    (85, 4, 3, 'klb', 'thousand pounds of steam', 84, 1000, 0),
    (86, 4, 3, 'MMBtu', 'million Btu of steam', 76, 1, 0),
    (87, 4, 6, 'Btu/cf', 'Btu per cubic foot', 79, 0.000001, 0),
    (88, 4, 6, 'MMBtu/Mcf', 'million Btu per thousand cubic feet', 79, 0.001, 0),
    (89, 4, 6, 'MMBtu/gal', 'million Btu per gallon', 82, 1, 0),
    (90, 4, 6, 'MMBtu/ton', 'million Btu per short ton', 83, 1, 0),
    (92, 4, 7, '°F', 'degrees Fahrenheit', 92, 1, 0),
    (93, 4, 7, '°C', 'degrees Celsius', 92, 1.8, 32),
    (94, 4, 8, 'psig', 'pounds per square inch, gauge', 94, 1, 0),
    (95, 4, 8, 'bar(g)', 'bar, gauge', 94, 14.5038, 0),
    (96, 4, 8, 'kPa(g)', 'kilopascals, gauge', 94, 0.145038, 0),
    (97, 4, 9, 'lb', 'pounds', 97, 1, 0),
    (98, 4, 9, 'kg', 'kilograms', 97, 2.20462, 0);

-- CO2 factors in kg per MMBtu; wood and "other" have none.
INSERT INTO Ref_Fuel_Type (Fuel_Type_ID, Tool_ID, Name, Long_Name, Default_Unit_ID, Default_Heating_Value, Heating_Value_Unit_ID, CO2_Savings_Factor, CO2_Savings_Per_Unit_ID, i_Sort) VALUES
    (1, 4, 'Natural gas', 'Natural gas (pipeline)', 81, 1.03, 88, 53.06, 98, 1),
    (2, 4, 'Fuel oil', 'Distillate fuel oil No. 2', 82, 0.1385, 89, 73.96, 98, 2),
    (3, 4, 'Propane', 'Propane (LPG)', 82, 0.0915, 89, 62.87, 98, 3),
    (4, 4, 'Coal', 'Bituminous coal', 83, 24.93, 90, 93.28, 98, 4),
    (5, 4, 'Wood', 'Wood and wood waste', 83, 15.38, 90, NULL, NULL, 5),
    (6, 4, 'Other', 'Other fuel', 76, NULL, NULL, NULL, NULL, 6);

-- Steam energy in MMBtu per lb on a grid of 10 psig and 20 °F.
WITH RECURSIVE
    p(v) AS (SELECT 0 UNION ALL SELECT v + 10 FROM p WHERE v < 600),
    t(v) AS (SELECT 220 UNION ALL SELECT v + 20 FROM t WHERE v < 1000)
INSERT INTO Ref_Steam_Table (Steam_Pressure_Unit_ID, Steam_Pressure_Value, Steam_Temperature_Unit_ID, Steam_Temperature_Value, Steam_Energy_per_Quantity, Steam_Energy_Unit_ID, Steam_Quantity_Unit_ID)
SELECT 94, p.v, 92, t.v, (1050 + 0.47 * t.v - 0.05 * p.v) / 1000000.0, 76, 84 FROM p, t;

INSERT INTO Ref_Answer_Type (Answer_Type_ID, Name) VALUES
    (0, 'Heading'), (1, 'Single Select'), (2, 'Multi Select'), (3, 'Yes/No'), (4, 'Numeric');

INSERT INTO Ref_Answer (Answer_ID, Tool_ID, Answer_Domain, Answer, Answer_Sequence) VALUES
    (201, 4, 'EnergyPolicy', 'No energy policy', 1),
    (202, 4, 'EnergyPolicy', 'Informal policy', 2),
    (203, 4, 'EnergyPolicy', 'Written policy with targets', 3),
    (204, 4, 'Metering', 'Plant-level meters', 1),
    (205, 4, 'Metering', 'Sub-meters on major systems', 2),
    (206, 4, 'Metering', 'Real-time monitoring', 3),
    (211, 4, 'CompressorControl', 'Load/unload', 1),
    (212, 4, 'CompressorControl', 'Modulation', 2),
    (213, 4, 'CompressorControl', 'Variable speed drive', 3),
    (214, 4, 'CompressorControl', 'Sequencer for several compressors', 4),
    (215, 4, 'CAPractices', 'Leak survey every year', 1),
    (216, 4, 'CAPractices', 'Pressure set to the lowest needed', 2),
    (217, 4, 'CAPractices', 'Heat recovered from compressors', 3),
    (221, 4, 'CoolingParameters', 'Chilled water temperature reset', 1),
    (222, 4, 'CoolingParameters', 'Condenser water temperature reset', 2),
    (223, 4, 'CoolingParameters', 'Variable flow pumping', 3),
    (224, 4, 'ChillerType', 'Air-cooled', 1),
    (225, 4, 'ChillerType', 'Water-cooled', 2),
    (226, 4, 'ChillerType', 'Absorption', 3),
    (231, 4, 'BurnerControl', 'Manual', 1),
    (232, 4, 'BurnerControl', 'Automatic air/fuel ratio', 2),
    (233, 4, 'BurnerControl', 'Oxygen trim', 3),
    (234, 4, 'FurnaceMaintenance', 'Walls and insulation inspected', 1),
    (235, 4, 'FurnaceMaintenance', 'Door seals maintained', 2),
    (251, 4, 'BoilerControl', 'Manual', 1),
    (252, 4, 'BoilerControl', 'Positioning control', 2),
    (253, 4, 'BoilerControl', 'Oxygen trim', 3),
    (254, 4, 'SteamPractices', 'Steam trap survey', 1),
    (255, 4, 'SteamPractices', 'Condensate returned', 2),
    (256, 4, 'SteamPractices', 'Insulation on steam lines', 3),
    (291, 4, 'CHPComponents', 'Gas turbine', 1),
    (292, 4, 'CHPComponents', 'Reciprocating engine', 2),
    (293, 4, 'CHPComponents', 'Heat recovery steam generator (HRSG)', 3),
    (294, 4, 'CHPComponents', 'Supplementary-fired HRSG', 4),
    (295, 4, 'CHPComponents', 'Absorption chiller', 5),
    (296, 4, 'CHPComponents', 'Condensing steam turbine', 6),
    (297, 4, 'CHPComponents', 'Back-pressure steam turbine', 7),
    (298, 4, 'ExhaustGasApplication', 'Direct drying', 1),
    (299, 4, 'ExhaustGasApplication', 'Process heating', 2),
    (300, 4, 'ExhaustGasApplication', 'Steam generation', 3),
    (301, 4, 'SteamGenerationLevels', 'One pressure level', 1),
    (302, 4, 'SteamGenerationLevels', 'Two pressure levels', 2),
    (303, 4, 'SteamGenerationLevels', 'Three or more pressure levels', 3),
    (304, 4, 'DeaeratorType', 'Pressurized', 1),
    (305, 4, 'DeaeratorType', 'Atmospheric', 2),
    (306, 4, 'BoilersOrHRSG', 'Boilers only', 1),
    (307, 4, 'BoilersOrHRSG', 'HRSG only', 2),
    (308, 4, 'BoilersOrHRSG', 'Boilers and HRSG', 3),
    (309, 4, 'HRSGStackTemperature', 'Below 300 °F', 1),
    (310, 4, 'HRSGStackTemperature', '300 to 400 °F', 2),
    (311, 4, 'HRSGStackTemperature', 'Above 400 °F', 3),
    (312, 4, 'HRSGFiredTemperature', 'Below 1400 °F', 1),
    (313, 4, 'HRSGFiredTemperature', 'Above 1400 °F', 2),
    (314, 4, 'CondensingPressure', 'Below 2 in Hg absolute', 1),
    (315, 4, 'CondensingPressure', '2 to 4 in Hg absolute', 2),
    (316, 4, 'CondensingPressure', 'Above 4 in Hg absolute', 3),
    (324, 4, 'NOxLevelControl', 'Dry low-NOx combustors', 1),
    (325, 4, 'NOxLevelControl', 'Selective catalytic reduction', 2),
    (326, 4, 'NOxLevelControl', 'Continuous emissions monitoring', 3),
    (341, 4, 'AirIntermittentSupply', 'Storage receiver near intermittent loads', 1),
    (342, 4, 'AirIntermittentSupply', 'Flow controller', 2),
    (343, 4, 'FlueGasHeatRecovery', 'Combustion air preheat', 1),
    (344, 4, 'FlueGasHeatRecovery', 'Load preheat', 2),
    (345, 4, 'FlueGasHeatRecovery', 'Waste heat boiler', 3),
    (346, 4, 'SavingsOpportunity', 'High', 1),
    (347, 4, 'SavingsOpportunity', 'Medium', 2),
    (348, 4, 'SavingsOpportunity', 'Low', 3);

INSERT INTO Scorecard (Scorecard_ID, Tool_ID, Name, Sequence) VALUES
    (13, 4, 'General management', 1), (14, 4, 'Compressed air', 3), (15, 4, 'Process cooling and refrigeration', 4),
    (16, 4, 'Process heating', 5), (17, 4, 'Pumps', 6), (18, 4, 'Combined heat and power', 2),
    (19, 4, 'Steam generation equipment', 7);

-- Answer types: 0 Heading, 1 Single Select, 2 Multi Select, 3 Yes/No, 4 Numeric.
INSERT INTO Scorecard_Question (Scorecard_Question_ID, Scorecard_ID, Question_Number, Question, Bound_Column_Name, Answer_Type_ID, Answer_Domain, Possible_Score) VALUES
    (1301, 13, 1, 'Energy management', NULL, 0, NULL, NULL),
    (1302, 13, 2, 'Does the plant have a designated energy manager?', 'EnergyManager', 3, NULL, 10),
    (1303, 13, 3, 'Which best describes the plant''s energy policy?', 'EnergyPolicyID', 1, 'EnergyPolicy', 10),
    (1304, 13, 4, 'How is energy use metered?', 'MeteringID', 2, 'Metering', 10),
    (1305, 13, 5, 'What percent of the staff had energy awareness training last year?', 'TrainedStaffPercent', 4, NULL, NULL),
    (1401, 14, 1, 'Compressed air supply', NULL, 0, NULL, NULL),
    (1402, 14, 2, 'How are the compressors controlled?', 'CompressorControlID', 1, 'CompressorControl', 10),
    (1403, 14, 3, 'Which practices are in place?', 'CAPracticesID', 2, 'CAPractices', 15),
    (1404, 14, 4, 'How are intermittent demands supplied?', 'AirIntermittentSupply', 2, 'AirIntermittentSupply', 10),
    (1405, 14, 5, 'Is compressed air used for open blowing or cooling?', 'OpenBlowing', 3, NULL, 5),
    (1406, 14, 6, 'What is the average system pressure (psig)?', 'SystemPressure', 4, NULL, NULL),
    (1501, 15, 1, 'Chillers', NULL, 0, NULL, NULL),
    (1502, 15, 2, 'What type of chillers serve the process?', 'ChillerTypeID', 1, 'ChillerType', 5),
    (1503, 15, 3, 'Which cooling parameters are optimised?', 'CoolingParametersID', 2, 'CoolingParameters', 15),
    (1504, 15, 4, 'What percent of the cooling load is met by free cooling?', 'FreeCoolingPercent', 4, NULL, 10),
    (1505, 15, 5, 'Are condenser coils cleaned on a schedule?', 'CondenserCleaning', 3, NULL, 5),
    (1601, 16, 1, 'Furnaces and ovens', NULL, 0, NULL, NULL),
    (1602, 16, 2, 'How is the air/fuel ratio controlled?', 'BurnerControlID', 1, 'BurnerControl', 10),
    (1603, 16, 3, 'Which flue gas heat recovery is used?', 'FlueGasHeatRecoveryTypeID', 2, 'FlueGasHeatRecovery', 67),
    (1604, 16, 4, 'Which maintenance practices are followed?', 'FurnaceMaintenanceID', 2, 'FurnaceMaintenance', 10),
    (1605, 16, 5, 'Is furnace pressure controlled?', 'FurnacePressureControl', 3, NULL, 8),
    (1701, 17, 1, 'Pumping systems', NULL, 0, NULL, NULL),
    (1702, 17, 2, 'What percent of the pumps have variable speed drives?', 'VSDPercent', 4, NULL, 20),
    (1703, 17, 3, 'What percent of the pumps were tested for efficiency in the last three years?', 'PumpTestPercent', 4, NULL, 10),
    (1704, 17, 4, 'Are throttle valves used to control flow?', 'ThrottleValves', 3, NULL, 10),
    (1801, 18, 1, 'Cogeneration system', NULL, 0, NULL, NULL),
    (1802, 18, 2, 'Which components make up the CHP system?', 'CHPComponentsID', 2, 'CHPComponents', 10),
    (1803, 18, 3, 'How many steam pressure levels does the HRSG generate?', 'SteamGenerationLevelsID', 1, 'SteamGenerationLevels', 5),
    (1804, 18, 4, 'Which type of deaerator is used?', 'DearatorTypeID', 1, 'DeaeratorType', 5),
    (1805, 18, 5, 'Does the HRSG run at its maximum output?', 'HRSGatMaximum', 3, NULL, 5),
    (1806, 18, 6, 'Is steam raised in boilers, in the HRSG or in both?', 'BoilersorHRSGID', 1, 'BoilersOrHRSG', 5),
    (1807, 18, 7, 'What is the HRSG stack temperature?', 'HRSGStackTemperatureID', 1, 'HRSGStackTemperature', 5),
    (1808, 18, 8, 'What is the HRSG supplementary firing temperature?', 'HRSGFiredTemperatureID', 1, 'HRSGFiredTemperature', 5),
    (1809, 18, 9, 'Does the steam turbine run at low load for long periods?', 'TurbineAtLowLoad', 3, NULL, 5),
    (1810, 18, 10, 'What is the condensing pressure of the steam turbine?', 'CogenCondensingPressureID', 1, 'CondensingPressure', 5),
    (1811, 18, 11, 'Does the HRSG supply absorption cooling?', 'HRSGSuppliesCooling', 3, NULL, 5),
    (1812, 18, 12, 'Is inlet air evaporative cooling used?', 'EvaporativeCoolingUsed', 3, NULL, 5),
    (1813, 18, 13, 'Do seasonal temperature variations limit the output?', 'SeasonalTempVariations', 3, NULL, 5),
    (1814, 18, 14, 'Is power exported to the grid?', 'ExportPowertoGrid', 3, NULL, 5),
    (1815, 18, 15, 'What percent of the imported power cost does the export offset?', 'PercentImportedPowerCost', 4, NULL, 10),
    (1816, 18, 16, 'What is the cogeneration load factor (percent)?', 'CogenLoadFactor', 4, NULL, 10),
    (1817, 18, 17, 'What is the cogeneration operating stream factor (percent)?', 'CogenOperatingStreamFactor', 4, NULL, 100),
    (1818, 18, 18, 'How many unplanned trips were there last year?', 'UnplannedTripsperYear', 4, NULL, 42),
    (1819, 18, 19, 'How is the exhaust gas used?', 'ExhaustGasApplicationID', 2, 'ExhaustGasApplication', 5),
    (1820, 18, 20, 'How are NOx emissions controlled?', 'NOxLevelControlID', 2, 'NOxLevelControl', 5),
    (1901, 19, 1, 'Boilers', NULL, 0, NULL, NULL),
    (1902, 19, 2, 'How is boiler combustion controlled?', 'BoilerCombustionControlID', 1, 'BoilerControl', 10),
    (1903, 19, 3, 'Which steam practices are in place?', 'SteamPracticesID', 2, 'SteamPractices', 15),
    (1904, 19, 4, 'Is the heat of the blowdown recovered?', 'BlowdownHeatRecovery', 3, NULL, 5);

INSERT INTO Scorecard_Answer_Score (Scorecard_Question_ID, Answer_Value, Score, Reference_Only) VALUES
    (1302, 1, 10, 0), (1302, 0, 0, 0),
    (1303, 201, 0, 0), (1303, 202, 5, 0), (1303, 203, 10, 0),
    (1304, 204, 4, 0), (1304, 205, 4, 0), (1304, 206, 4, 0),
    (1402, 211, 2, 0), (1402, 212, 4, 0), (1402, 213, 8, 0), (1402, 214, 10, 0),
    (1403, 215, 5, 0), (1403, 216, 5, 0), (1403, 217, 5, 0),
    (1405, 1, 0, 0), (1405, 0, 5, 0),
    (1502, 224, 2, 0), (1502, 225, 5, 0), (1502, 226, 3, 0),
    (1503, 221, 5, 0), (1503, 222, 5, 0), (1503, 223, 5, 0),
    (1505, 1, 5, 0), (1505, 0, 0, 0),
    (1602, 231, 0, 0), (1602, 232, 6, 0), (1602, 233, 10, 0),
    (1604, 234, 5, 0), (1604, 235, 5, 0),
    (1605, 1, 8, 0), (1605, 0, 0, 0),
    (1704, 1, 0, 0), (1704, 0, 10, 0),
    (1803, 301, 1, 0), (1803, 302, 3, 0), (1803, 303, 5, 0),
    (1804, 304, 5, 0), (1804, 305, 2, 0),
    (1805, 1, 5, 0), (1805, 0, 0, 0),
    (1806, 306, 1, 0), (1806, 307, 5, 0), (1806, 308, 3, 0),
    (1807, 309, 5, 0), (1807, 310, 3, 0), (1807, 311, 0, 0),
    (1808, 312, 5, 0), (1808, 313, 2, 0),
    (1809, 1, 0, 0), (1809, 0, 5, 0),
    (1810, 314, 5, 0), (1810, 315, 3, 0), (1810, 316, 0, 0),
    (1811, 1, 5, 0), (1811, 0, 0, 0),
    (1812, 1, 5, 0), (1812, 0, 0, 0),
    (1813, 1, 0, 0), (1813, 0, 5, 0),
    (1814, 1, 5, 0), (1814, 0, 0, 0),
    (1902, 251, 2, 0), (1902, 252, 6, 0), (1902, 253, 10, 0),
    (1903, 254, 5, 0), (1903, 255, 5, 0), (1903, 256, 5, 0),
    (1904, 1, 5, 0), (1904, 0, 0, 0);

-- Energy use systems: 2 CHP, 3 compressed air, 4 electrochemical, 5 industrial facilities, 6 fans
-- and blowers, 7 materials handling, 8 materials processing, 9 process cooling, 10 process heating,
-- 11 pumps, 12 steam generation (13 other has no score card); with the score card that rates each,
-- and general management, which rates no single system.
CREATE TEMP TABLE Energy_Use_System AS
SELECT column1 AS System_ID, column2 AS Scorecard_ID, column3 AS Name, column4 AS High_Savings FROM (VALUES
    (2, 18, 'combined heat and power', 10), (3, 14, 'compressed air', 25), (4, 22, 'electrochemical processes', 10),
    (5, 27, 'industrial facilities', 15), (6, 24, 'fans and blowers', 15), (7, 25, 'materials handling', 10),
    (8, 26, 'materials processing', 10), (9, 15, 'process cooling', 15), (10, 16, 'process heating', 15),
    (11, 17, 'pumps', 20), (12, 19, 'steam generation', 15), (NULL, 13, 'energy management', NULL));

-- Bands: below 50 high, 50 to 80 medium, 80 and up low.
INSERT INTO Scorecard_Score_Opportunity (Scorecard_ID, Savings_Opportunity_ID, Low_Score, High_Score)
SELECT s.Scorecard_ID, b.column1, b.column2, b.column3
FROM Energy_Use_System s, (VALUES (346, 0, 50), (347, 50, 80), (348, 80, 101)) b;

INSERT INTO Ref_Industry_Savings_Potential (Industry_Type_ID, Energy_Use_System_ID, Scorecard_ID, Savings_Opportunity_ID, Potential_Savings)
SELECT i.Industry_Type_ID, s.System_ID, s.Scorecard_ID, o.column1, s.High_Savings * o.column2
FROM Ref_Industry_Type i, Energy_Use_System s, (VALUES (346, 1.0), (347, 0.5), (348, 0.25)) o
WHERE s.High_Savings IS NOT NULL;

-- Per score card: an assessment when the opportunity is high, tuning when it is medium, tracking always.
INSERT INTO Ref_Action (Action_ID, Tool_ID, Action_Number, Action_Title, Action_Description, Action_Category, Action_URL, Sequence)
SELECT s.Scorecard_ID * 10 + a.column1, 4, s.Scorecard_ID || '.' || a.column1, a.column2 || s.Name,
    a.column3 || s.Name || '.', upper(substr(s.Name, 1, 1)) || substr(s.Name, 2), NULL, s.Scorecard_ID * 10 + a.column1
FROM Energy_Use_System s, (VALUES
    (1, 'Assess ', 'Have a qualified specialist assess the savings opportunities in '),
    (2, 'Tune ', 'Review set points, controls and maintenance of '),
    (3, 'Track ', 'Meter and review every month the energy used by ')) a
WHERE s.Scorecard_ID BETWEEN 13 AND 19;

INSERT INTO Scorecard_Score_Action (Scorecard_ID, Savings_Opportunity_ID, Action_ID)
SELECT Action_ID / 10, b.column1, Action_ID FROM Ref_Action, (VALUES (346, 1), (347, 2), (346, 3), (347, 3), (348, 3)) b
WHERE Action_ID % 10 = b.column2;

-- Default shares (percent) per stream type: 5 electricity, 6 fuel, 7 steam.
INSERT INTO Ref_Industry_Energy_Distribution (Tool_ID, Industry_Type_ID, Energy_Use_System_ID, Energy_Stream_Type_ID, Default_Usage_Percent)
SELECT 4, i.Industry_Type_ID, d.column2, d.column1, d.column3
FROM Ref_Industry_Type i, (VALUES
    (5, 3, 15), (5, 4, 5), (5, 5, 15), (5, 6, 10), (5, 7, 10), (5, 8, 15), (5, 9, 10), (5, 11, 15), (5, 13, 5),
    (6, 2, 10), (6, 5, 5), (6, 10, 45), (6, 12, 35), (6, 13, 5),
    (7, 5, 10), (7, 8, 25), (7, 9, 10), (7, 10, 45), (7, 13, 10)) d;
