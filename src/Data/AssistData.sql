create table test(GameName text, GamePlace text, DataType text, GameNpc text, GameData blob, GameType text, GameLoction text, text text, url text);
