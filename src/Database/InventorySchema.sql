-- Inventory database (MariaDB) that the scanner fills and the collector reads: the tables and columns
-- that Database/Constants/MariaDbQueries.cs selects from.

-- Software found on devices; `id` is the inventory software id, `gUID` joins `relations`.
CREATE TABLE IF NOT EXISTS `tbl` (
    `id` VARCHAR(36) NOT NULL PRIMARY KEY,
    `gUID` VARCHAR(36) NOT NULL,
    `deviceId` VARCHAR(255) NOT NULL DEFAULT '',
    `hash` VARCHAR(64) NOT NULL DEFAULT '',
    `name` VARCHAR(512) NOT NULL,
    `evidence` VARCHAR(64) NOT NULL,
    `version` VARCHAR(128) NULL,
    `publisher` VARCHAR(512) NULL,
    `publisherName` VARCHAR(512) NULL,
    `publisherHint` VARCHAR(512) NULL,
    `edition` VARCHAR(256) NULL,
    `description` VARCHAR(1024) NULL,
    `language` VARCHAR(32) NULL,
    `swidtag` VARCHAR(512) NULL
);

-- Software installations per device, by the software's `gUID`.
CREATE TABLE IF NOT EXISTS `relations` (
    `deviceId` VARCHAR(255) NOT NULL DEFAULT '',
    `softwareGUID` VARCHAR(36) NOT NULL,
    `hash` VARCHAR(64) NOT NULL DEFAULT '',
    `name` VARCHAR(512) NULL,
    `value` VARCHAR(512) NULL,
    `fileSize` BIGINT NULL
);

-- File hashes found per device.
CREATE TABLE IF NOT EXISTS `hashes` (
    `deviceId` VARCHAR(255) NOT NULL,
    `hash` VARCHAR(64) NOT NULL,
    `name` VARCHAR(512) NULL,
    `value` VARCHAR(512) NULL,
    `fileSize` BIGINT NULL
);

-- Hardware found by the scanner; rows with an `ovaId` were identified before.
CREATE TABLE IF NOT EXISTS `hardware` (
    `id` VARCHAR(36) NOT NULL PRIMARY KEY,
    `rawUuid` VARCHAR(64) NULL,
    `manufacturer` VARCHAR(256) NULL,
    `model` VARCHAR(256) NULL,
    `typeHint` SMALLINT UNSIGNED NULL,
    `ovaId` VARCHAR(36) NULL
);

-- Rules that assign device attributes to a hardware id (`category`).
CREATE TABLE IF NOT EXISTS `transformation` (
    `id` INT NOT NULL PRIMARY KEY,
    `category` VARCHAR(36) NOT NULL,
    `vendor` VARCHAR(256) NULL,
    `version` INT NOT NULL DEFAULT 0,
    `equals` VARCHAR(256) NULL,
    `startsWith` VARCHAR(256) NULL,
    `contains` VARCHAR(256) NULL
);

-- Device attributes; `model` holds the id of the device the attribute was read on.
CREATE TABLE IF NOT EXISTS `devices` (
    `categoryId` INT NOT NULL,
    `type` VARCHAR(64) NULL,
    `manufacturer` VARCHAR(256) NULL,
    `version` INT NOT NULL DEFAULT 0,
    `attributeValue` VARCHAR(256) NULL,
    `model` VARCHAR(255) NULL
);
