-- What MariaDB in sql_mode=ORACLE lacks of the Oracle SQL that the code sends.
-- to_date(text, 'yyyy-mm-dd hh24:mi:ss'): the only format the data layers write.
DELIMITER //
create or replace function to_date(s varchar2, f varchar2) return datetime as
begin
  return str_to_date(s, replace(replace(replace(replace(replace(replace(lower(f),
    'yyyy', '%Y'), 'mm', '%m'), 'dd', '%d'), 'hh24', '%H'), 'mi', '%i'), 'ss', '%s'));
end;
//
DELIMITER ;
