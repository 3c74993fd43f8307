-- The ledger database easyNoteWebServerDB that the window reads (read only). A user's tables carry
-- the suffix userTableID (argument table=) after their names: noteData, codeTable, ... are the
-- tables of the empty suffix.
create table noteData (noteNo int, noteDateYear nvarchar(4), noteDateMonth nvarchar(2), noteDateDay nvarchar(2), noteMemo nvarchar(200), sCode nvarchar(10), proofNo nvarchar(20), noteMoney int, minus nchar(1), dataType nchar(1), printDate nvarchar(20), noteType nvarchar(10), noteOrder int, reportMemo nvarchar(200), sdcode nvarchar(10), groupIndex int, nuri nvarchar(10), bankby ntext, bankClient ntext, accgg_sd nvarchar(10), receiptFile nvarchar(500), noteid nvarchar(50));
create table codeTable (noteid nvarchar(50), c_year nvarchar(4), type nvarchar(1), ACode nvarchar(10), LCode nvarchar(10), LCodeText nvarchar(100), MCode nvarchar(10), MCodeText nvarchar(100), SCode nvarchar(10), SCodeText nvarchar(100), content nvarchar(200), sdcode nvarchar(10), hassemok nvarchar(1), showInReport nvarchar(1), canSelect nvarchar(1));
create table budgetIncomeTable (biindex int, budget bigint, budgetProof ntext, scode nvarchar(10), sdcode nvarchar(10), budgetYear int, noteid nvarchar(50));
create table budgetOutputTable (biindex int, budget bigint, budgetProof ntext, scode nvarchar(10), sdcode nvarchar(10), budgetYear int, noteid nvarchar(50));
create table budgetAddIncomeTable (biindex int, budget bigint, budgetProof ntext, scode nvarchar(10), sdcode nvarchar(10), budgetYear int, budgetStep int, noteid nvarchar(50));
create table budgetAddOutputTable (biindex int, budget bigint, budgetProof ntext, scode nvarchar(10), sdcode nvarchar(10), budgetYear int, budgetStep int, noteid nvarchar(50));
create table receiptTable (noteNo int, receiptFile nvarchar(500));
create table easyNoteInformation (noteid nvarchar(50), cashNoteMonth nvarchar(1));
