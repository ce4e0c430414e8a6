CREATE TABLE [dbo].[NewsInfo] (
    [NewsID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [NewsTitle] NVARCHAR(200) NULL,
    [NewsData] NVARCHAR(MAX) NULL,
    [NewsDate] DATETIME NOT NULL,
    [NewsImageUrl] NVARCHAR(200) NULL,
    [NewsCategory] INT NOT NULL
)
