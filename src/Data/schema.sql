-- The data file of the vocabulary notebook. The base file that ships with the program is made
-- from this text at build time; the user's data file is a copy of it.

-- 生词本的单词；cntId is the dictionary id of the headword, or an id above 1000000 for a word
-- the dictionary does not know. Deleted rows stay, marked, until a sync has carried them.
CREATE TABLE NewWordList (
    cntId INT NOT NULL,
    headword NVARCHAR(256) NOT NULL,
    defi NTEXT,
    addTime NVARCHAR(32),
    phonetic NVARCHAR(256),
    UnitID NVARCHAR(64) NOT NULL DEFAULT '1000',
    LastModifiedTime DATETIME,
    DeletedFlag BIT NOT NULL DEFAULT 0,
    note NTEXT,
    PRIMARY KEY (UnitID, cntId)
);

-- 生词本
CREATE TABLE NotebookUnit (
    GUID NVARCHAR(64) NOT NULL PRIMARY KEY,
    DisplayName NVARCHAR(256) NOT NULL,
    CreateTime DATETIME,
    LastModifiedTime DATETIME,
    LastModifiedDevice NVARCHAR(64),
    DeletedFlag BIT NOT NULL DEFAULT 0,
    IsReadOnly BIT NOT NULL DEFAULT 0
);

-- 背单词记录
CREATE TABLE VocaModel (
    cntId INT NOT NULL PRIMARY KEY,
    lastAttempt NVARCHAR(32),
    learnedness FLOAT,
    rateOfIncrease FLOAT,
    nextRateOfIncrease FLOAT,
    previousBucket INT
);

CREATE TABLE ModelHeadwords (
    cntId INT NOT NULL PRIMARY KEY,
    headword NVARCHAR(256)
);

-- 词库：the dictionary's words with their ids, and the ids that versions 1.x and 2.0 gave them
CREATE TABLE VocaPhrase (
    cntId INT NOT NULL PRIMARY KEY,
    headword NVARCHAR(256) NOT NULL,
    defi NTEXT,
    phonetic NVARCHAR(256),
    oldCntIdV13 INT,
    oldCntIdV20 INT
);

-- the old ids of versions up to 1.7.0 and of 2.0 with their headwords
CREATE TABLE tbTempV13 (cntId INT NOT NULL PRIMARY KEY, headword NVARCHAR(256));
CREATE TABLE tbTempV20 (cntId INT NOT NULL PRIMARY KEY, headword NVARCHAR(256));

-- 登录用户和同步状态
CREATE TABLE UserInfo (
    CID NVARCHAR(64) NOT NULL PRIMARY KEY,
    FirstName NVARCHAR(64),
    LastName NVARCHAR(64),
    IsLogin BIT NOT NULL DEFAULT 0
);

CREATE TABLE SyncStatus (
    Module NVARCHAR(64) NOT NULL,
    CID NVARCHAR(64) NOT NULL,
    Status INT NOT NULL,
    PRIMARY KEY (Module, CID)
);

-- 系统生词本, which the words of older versions belong to
INSERT INTO NotebookUnit (GUID, DisplayName, CreateTime, LastModifiedTime, DeletedFlag, IsReadOnly) VALUES
('1000', '默认生词本', '2000-01-01 00:00:00', '2000-01-01 00:00:00', 0, 0);

INSERT INTO VocaPhrase (cntId, headword, defi, phonetic, oldCntIdV13, oldCntIdV20) VALUES
(11, 'apple', 'n. 苹果', '[''æpl]', 511, 311),
(12, 'banana', 'n. 香蕉', '[bə''nɑːnə]', 512, 312),
(13, 'book', 'n. 书；v. 预订', '[bʊk]', 513, 313),
(17, 'cat', 'n. 猫', '[kæt]', 517, 317),
(22, 'dog', 'n. 狗', '[dɒɡ]', 522, 322),
(41, 'house', 'n. 房子', '[haʊs]', 541, 341),
(50, 'milk', 'n. 牛奶', '[mɪlk]', 550, 350),
(57, 'orange', 'n. 橙子；adj. 橙色的', '[''ɒrɪndʒ]', 557, 357),
(76, 'tree', 'n. 树', '[triː]', 576, 376),
(78, 'water', 'n. 水', '[''wɔːtə]', 578, 378),
(80, 'word', 'n. 单词', '[wɜːd]', 580, 380),
(77, 'verb', 'n. 动词', '[vɜːb]', 577, 377);

INSERT INTO tbTempV13 (cntId, headword) VALUES
(511, 'apple'),
(512, 'banana'),
(513, 'book'),
(517, 'cat'),
(522, 'dog'),
(541, 'house'),
(550, 'milk'),
(557, 'orange'),
(576, 'tree'),
(578, 'water'),
(580, 'word'),
(577, 'verb');

INSERT INTO tbTempV20 (cntId, headword) VALUES
(311, 'apple'),
(312, 'banana'),
(313, 'book'),
(317, 'cat'),
(322, 'dog'),
(341, 'house'),
(350, 'milk'),
(357, 'orange'),
(376, 'tree'),
(378, 'water'),
(380, 'word'),
(377, 'verb');
