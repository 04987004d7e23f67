-- Tables that the grouping clean-up reads and writes. The columns of Dossiers, Annotations,
-- Restrictions and DOSSIERSEX are in the order in which the Insertion methods copy them.
CREATE TABLE Grouping (NoDossier VARCHAR(50), FieldRef VARCHAR(50), Value VARCHAR(50), RecordStatus INT);
CREATE TABLE Dossiers (NoDossier VARCHAR(50), LastFileId SMALLINT, DateCreated VARCHAR(50), TotalTime INT,
    StartFileId SMALLINT, EndFileId SMALLINT, StartFilePos INT, EndFilePos INT, Verrou SMALLINT,
    UserName VARCHAR(50), StartTime VARCHAR(50), EndTime VARCHAR(50), NoSalle VARCHAR(50), PVDocFile VARCHAR(255));
CREATE TABLE Annotations (NoDossier VARCHAR(50), FileId SMALLINT, Description VARCHAR(255), TagTime INT,
    DateCreated VARCHAR(50), TagHour DATETIME, FileName VARCHAR(255), StartTime VARCHAR(50), DateAnno VARCHAR(50),
    NoSalle VARCHAR(50), Modified SMALLINT, PVSuite VARCHAR(255));
CREATE TABLE Restrictions (NoDossier VARCHAR(50), DateCreated VARCHAR(50), StartTime VARCHAR(50), UserName VARCHAR(50));
CREATE TABLE DOSSIERSEX (NoDossier VARCHAR(50), DateCreated VARCHAR(50), StartTime VARCHAR(50));
