-- Stands in for the maker's platform (Welririx): its tables (formulas, access groups and items).
CREATE TABLE IF NOT EXISTS EventHandler (HandlerKey INTEGER PRIMARY KEY, HandlerDisplayName TEXT, ProductFamilyName TEXT, BusinessObjectName TEXT, EventName TEXT);
CREATE TABLE IF NOT EXISTS AccessGroup (AccessGroupKey INTEGER PRIMARY KEY, AccessGroupName TEXT);
CREATE TABLE IF NOT EXISTS AccessItem (AccessItemKey INTEGER PRIMARY KEY, AccessId INTEGER, AccessName TEXT, GroupKey INTEGER);
