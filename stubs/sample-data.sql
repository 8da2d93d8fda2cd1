-- Sample inventory for the start command (stubs/start.sh); replaces what the inventory tables held.
DELETE FROM `tbl`; DELETE FROM `relations`; DELETE FROM `hashes`;
DELETE FROM `hardware`; DELETE FROM `transformation`; DELETE FROM `devices`;

INSERT INTO `tbl` (`id`, `gUID`, `deviceId`, `hash`, `name`, `evidence`, `version`, `publisher`, `edition`, `description`, `language`, `swidtag`) VALUES
 ('a0000000-0000-4000-8000-000000000001', 'g-firefox-115', 'pc-1', 'h-firefox-115', 'Mozilla Firefox', 'msi', '115.0', 'Mozilla', NULL, 'Web browser', NULL, NULL),
 ('a0000000-0000-4000-8000-000000000002', 'g-firefox-115b', 'pc-2', 'h-firefox-115', 'Mozilla Firefox', 'arp', '115.0', 'Mozilla', NULL, NULL, NULL, NULL),
 ('a0000000-0000-4000-8000-000000000003', 'g-office', 'pc-1', 'h-office', 'Microsoft Office Professional Plus 2016', 'msi', '16.0.4266.1001', 'Microsoft Corporation', 'Professional Plus', NULL, '1033', NULL),
 ('a0000000-0000-4000-8000-000000000004', 'g-vcredist', 'pc-2', 'h-vcredist', 'Microsoft Visual C++ 2015-2019 Redistributable (x64)', 'msi', '14.29.30133', 'Microsoft Corporation', NULL, NULL, NULL, NULL),
 ('a0000000-0000-4000-8000-000000000005', 'g-acme', 'pc-3', 'h-acme', 'Acme Inventory Tool', 'linuxpkg', '2.1', 'Acme', NULL, NULL, NULL, NULL);

INSERT INTO `relations` (`deviceId`, `softwareGUID`, `hash`, `name`, `value`, `fileSize`) VALUES
 ('pc-1', 'g-firefox-115', 'h-firefox-115', 'firefox.exe', '115.0', 1024),
 ('pc-1', 'g-office', 'h-office', 'winword.exe', '16.0', 2048),
 ('pc-3', 'g-acme', 'h-acme', 'acme', '2.1', 512);

INSERT INTO `hashes` (`deviceId`, `hash`, `name`, `value`, `fileSize`) VALUES
 ('pc-1', 'h-firefox-115', 'firefox.exe', '115.0', 1024),
 ('pc-2', 'h-firefox-115', 'firefox.exe', '115.0', 1024),
 ('pc-1', 'h-office', 'winword.exe', '16.0', 2048),
 ('pc-1', 'h-office', 'excel.exe', '16.0', 4096),
 ('pc-3', 'h-acme', 'acme', '2.1', 512);

INSERT INTO `hardware` (`id`, `rawUuid`, `manufacturer`, `model`, `typeHint`, `ovaId`) VALUES
 ('b0000000-0000-4000-8000-000000000001', '4C4C4544-0031', 'Dell Inc.', 'Latitude 5520', 1, NULL),
 ('b0000000-0000-4000-8000-000000000002', '4C4C4544-0032', 'Dell Inc.', 'Latitude 5520', 1, NULL),
 ('b0000000-0000-4000-8000-000000000003', '4C4C4544-0033', 'Dell Inc.', 'Latitude 3300', 1, NULL),
 ('b0000000-0000-4000-8000-000000000004', 'A1B2C3D4-0004', 'LENOVO', 'ThinkPad T14 Gen 2', 1, NULL),
 ('b0000000-0000-4000-8000-000000000005', 'E5F6A7B8-0005', 'Acme', 'Box 9000', NULL, NULL),
 ('b0000000-0000-4000-8000-000000000006', '', 'Dell Inc.', 'Latitude 7420', 1, NULL),
 ('b0000000-0000-4000-8000-000000000007', 'C9D0E1F2-0007', 'Dell Inc.', 'Latitude 7420', 1, 'identified-before');

INSERT INTO `transformation` (`id`, `category`, `vendor`, `version`, `equals`, `startsWith`, `contains`) VALUES
 (1, 'b0000000-0000-4000-8000-000000000001', 'Dell Inc.', 1, NULL, 'Latitude', NULL),
 (2, 'b0000000-0000-4000-8000-000000000004', NULL, 1, 'ThinkPad T14 Gen 2', NULL, NULL);

INSERT INTO `devices` (`categoryId`, `type`, `manufacturer`, `version`, `attributeValue`, `model`) VALUES
 (1, 'notebook', 'Dell Inc.', 2, 'Latitude 5520', 'pc-1'),
 (1, 'notebook', 'Dell Inc.', 2, 'Latitude 5520', 'pc-2'),
 (1, 'notebook', 'Dell Inc.', 2, 'Latitude 5520', ''),
 (2, 'notebook', 'LENOVO', 1, 'ThinkPad T14 Gen 2', 'pc-3');
