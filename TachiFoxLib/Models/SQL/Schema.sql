-- The program's tables. Each CREATE TABLE runs when its table is missing; the SQL keeps to what
-- Jet (Access) and SQLite both run.

CREATE TABLE Settings (
    SettingKey TEXT(50) NOT NULL,
    SettingValue TEXT(255)
);

-- Drivers and their activities

-- Vehicle units

-- Company cards
