-- Schema of the message history database (hstorage.lfn).
CREATE TABLE Users (User_ID CHAR PRIMARY KEY, [Password] CHAR);
CREATE TABLE Messages (User_ID CHAR, Partner_ID CHAR, Messages MEMO, [Date] CHAR, IsIncomming BIT);
CREATE TABLE History (Partner_ID CHAR PRIMARY KEY, IsHistory BIT);
CREATE TABLE FBGames (User_ID CHAR PRIMARY KEY, Game_Name CHAR, Description MEMO);
