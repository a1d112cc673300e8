-- CalmeTix database for PostgreSQL: tables, the stored procedures that
-- ObroLix (ObroLix/src/SubInfo.cs) calls, the table functions that the
-- pages' where-strings call (schema dbo), and seed rows.
--
-- The SQL Server stand-in (stubs/SqlServer) calls each procedure as
-- `select * from name(param => value, ...)` inside one transaction: a
-- refcursor result is fetched as the result set, a void result sends none, a
-- single value goes back for ExecuteScalar (no row when nothing is found), and z_User_Login's output
-- parameters come back as the columns userrgid and reason.
--
-- Identifiers are unquoted (folded to lower case) so that the pages'
-- mixed-case names match. Status 99 marks a deleted row.
--
-- Loaded into a fresh empty database as its owner:
--   psql -h 127.0.0.1 -U calmetix -d calmetix -v ON_ERROR_STOP=1 -f db/CalmeTix.sql
-- Seeded log-in: admin / admin (group 系统管理员, organisation 总公司).
--
-- In the PL/pgSQL functions below a bare name is the function's parameter
-- (#variable_conflict use_variable) and a table column is always written
-- with its table alias, e.g. `t.Empl_Code = Empl_Code`.

set client_encoding = 'UTF8';

-- T-SQL joins strings with +; Page_SysMenu_Add's field list relies on it.
create operator + (leftarg = text, rightarg = text, function = pg_catalog.textcat);

create schema dbo;

------------------------------------------------------------------------------
-- Tables
------------------------------------------------------------------------------

create table Tbl_SysUser_Info (
    ID            serial primary key,
    Empl_Code     varchar(50)  not null,
    Empl_PassWord varchar(50)  not null default '',
    Empl_Name     varchar(50)  not null default '',
    Empl_Position varchar(50)  not null default '',
    Empl_MethID   int          not null default 0,   -- Tbl_Mech_Info.ID
    Empl_RGroupID int          not null default 0,   -- Tbl_RightGroup_Info.ID
    Empl_Status   int          not null default 0,   -- 1 stopped, 99 deleted
    Empl_AddTime  timestamp    not null default now()
);

create table Tbl_Mech_Info (
    ID            serial primary key,
    Mech_Code     varchar(50)  not null default '',
    Mech_Name     varchar(50)  not null default '',
    Mech_Address  varchar(500) not null default '',
    Mech_Manager  varchar(50)  not null default '',
    Mech_Tel      varchar(50)  not null default '',
    Mech_Mail     varchar(50)  not null default '',
    Mech_FathID   int          not null default 0,   -- 0 for a root
    Mech_MarkInfo varchar(500) not null default '',
    Mech_Status   int          not null default 0,
    Mech_AddTime  timestamp    not null default now()
);

create table Tbl_RightGroup_Info (
    ID                serial primary key,
    RGroup_Name       varchar(50) not null default '',
    RGroup_RList      text        not null default '',   -- menu IDs: 1,12
    RGroup_EmplIDList text        not null default ',',  -- user IDs: ,5,7,
    RGroup_Status     int         not null default 0
);

create table Tbl_SysMenu_Info (
    ID           serial primary key,
    Menu_Order   int          not null default 0,
    Menu_Menu    int          not null default 0,   -- 0 a category, 1 an entry
    Menu_Fath    int          not null default 0,   -- 0 for the root
    Menu_No      int          not null default 0,
    Menu_Name    varchar(50)  not null default '',
    Menu_Url     varchar(500) not null default '',
    Menu_Status  int          not null default 0,
    Menu_AddTime timestamp    not null default now()
);

create table Tbl_SysAutoItems_Info (
    ID           serial primary key,
    Item_Name    varchar(50) not null default '',
    Item_FathID  int         not null default 0,
    Item_Status  int         not null default 0,
    Item_AddTime timestamp   not null default now()
);

create table Tbl_File_Info (
    ID            serial primary key,
    Empl_Code     varchar(50)  not null,
    Fath_ID       int          not null default 0,       -- 0 for a user's root folder
    File_Type     int          not null default 0,       -- 0 folder, 1 file
    File_Size     varchar(50)  not null default '0.00M', -- folders 0.00M, files their size
    File_SaveName varchar(100) not null default '',      -- folders: name; files: stored path
    File_RealName varchar(100) not null default '',
    File_Status   int          not null default 0,       -- 0 private, 1 shared, 99 deleted
    File_AddTime  timestamp    not null default now()
);

create table Tbl_Custom_Info (
    ID            serial primary key,
    Cust_Code     varchar(50)  not null default '',
    Cust_Name     varchar(50)  not null default '',
    Cust_Tel      varchar(100) not null default '',
    Cust_Phone    varchar(100) not null default '',
    Cust_Mail     varchar(100) not null default '',
    Cust_Area     varchar(100) not null default '',
    Cust_VIP      int          not null default 0,
    Cust_JSLeader int          not null default 0,
    Cust_Sex      varchar(50)  not null default '',
    Cust_QQ       varchar(50)  not null default '',
    Cust_AiHao    text         not null default '',
    Cust_BirthDay varchar(50)  not null default '',
    Cust_Company  varchar(100) not null default '',
    Cust_MarkInfo text         not null default '',
    Cust_Status   int          not null default 0,
    Cust_AddTime  timestamp    not null default now()
);

create table Tbl_CustAddress_Info (
    ID               serial primary key,
    Cust_ID          int          not null,            -- Tbl_Custom_Info.ID
    Cust_Address     varchar(500) not null default '',
    Cust_AddressType varchar(50)  not null default '',
    Cust_LinkMan     varchar(50)  not null default '',
    Cust_LinkManTel  varchar(50)  not null default '',
    Cust_AddDefault  int          not null default 0,  -- 1 the customer's default address
    Cust_BaoZhuang   varchar(50)  not null default '',
    Cust_YouJi       varchar(50)  not null default '',
    Address_Status   int          not null default 0,
    Address_AddTime  timestamp    not null default now()
);

create table Tbl_HuoDong_Info (
    ID           serial primary key,
    HD_Code      varchar(50)  not null default '',
    HD_Name      varchar(500) not null default '',
    HD_Type      varchar(50)  not null default '',
    HD_BeginDate varchar(20)  not null default '',
    HD_EndDate   varchar(20)  not null default '',
    HD_Content   text         not null default '',
    HD_JoinList  varchar(500) not null default '',
    HD_Status    int          not null default 0,
    HD_AddTime   timestamp    not null default now()
);

------------------------------------------------------------------------------
-- Table functions (dbo): a column ID holding the row and every row below it,
-- or, for f_getParentFile, every folder above the row. Deleted rows count too.
------------------------------------------------------------------------------

create function dbo.f_getChild(RootID int) returns table (ID int)
language sql stable as $$
    with recursive t(ID) as (
        select m.ID from Tbl_Mech_Info m where m.ID = RootID
        union
        select m.ID from Tbl_Mech_Info m join t on m.Mech_FathID = t.ID
    )
    select t.ID from t
$$;

create function dbo.f_getSysMenuChild(RootID int) returns table (ID int)
language sql stable as $$
    with recursive t(ID) as (
        select m.ID from Tbl_SysMenu_Info m where m.ID = RootID
        union
        select m.ID from Tbl_SysMenu_Info m join t on m.Menu_Fath = t.ID
    )
    select t.ID from t
$$;

create function dbo.f_getChildAutoItem(RootID int) returns table (ID int)
language sql stable as $$
    with recursive t(ID) as (
        select i.ID from Tbl_SysAutoItems_Info i where i.ID = RootID
        union
        select i.ID from Tbl_SysAutoItems_Info i join t on i.Item_FathID = t.ID
    )
    select t.ID from t
$$;

create function dbo.f_getChildFile(RootID int) returns table (ID int)
language sql stable as $$
    with recursive t(ID) as (
        select f.ID from Tbl_File_Info f where f.ID = RootID
        union
        select f.ID from Tbl_File_Info f join t on f.Fath_ID = t.ID
    )
    select t.ID from t
$$;

create function dbo.f_getParentFile(FileID int) returns table (ID int)
language sql stable as $$
    with recursive t(ID, Fath_ID) as (
        select f.ID, f.Fath_ID from Tbl_File_Info f where f.ID = FileID
        union
        select f.ID, f.Fath_ID from Tbl_File_Info f join t on f.ID = t.Fath_ID
    )
    select t.ID from t where t.ID <> FileID
$$;

-- The IDs of a list such as 0,5,6,0 (Sub_SysAll_InfoDel's where-strings take
-- the list as a parameter); entries that are not numbers are skipped.
create function dbo.f_getIDList(IDList varchar) returns table (ID int)
language sql immutable as $$
    select trim(x)::int from unnest(string_to_array(IDList, ',')) as x
     where trim(x) ~ '^[0-9]+$'
$$;

------------------------------------------------------------------------------
-- Paging and log-in
------------------------------------------------------------------------------

-- Page PageIndex (from 1) of PageSize rows of strGetFields from tblName where
-- strWhere, ordered by fldName's columns (descending when OrderType <> 0);
-- doCount <> 0 gives one row, column Total. tblName, strGetFields, fldName and
-- strWhere are SQL written by the pages and are used as they come.
create function z_FenYe(tblName varchar, strGetFields varchar, fldName varchar,
                        PageSize int, PageIndex int, doCount int, OrderType int,
                        strWhere varchar)
returns refcursor language plpgsql as $$
#variable_conflict use_variable
declare
    c         refcursor;
    where_sql text := '';
    order_sql text;
begin
    if coalesce(trim(strWhere), '') <> '' then
        where_sql := ' where ' || strWhere;
    end if;

    if coalesce(doCount, 0) <> 0 then
        open c for execute 'select count(*)::int as "Total" from ' || tblName || where_sql;
        return c;
    end if;

    select string_agg(trim(col) || case when OrderType <> 0 then ' desc' else ' asc' end, ', ' order by n)
      into order_sql
      from unnest(string_to_array(coalesce(fldName, ''), ',')) with ordinality as x(col, n)
     where trim(col) <> '';
    -- ID last, so that rows equal in fldName keep one order from page to page
    order_sql := coalesce(order_sql || ', ', '') || 'ID' || case when OrderType <> 0 then ' desc' else ' asc' end;

    open c for execute 'select ' || strGetFields || ' from ' || tblName || where_sql
                    || ' order by ' || order_sql || ' limit $1 offset $2'
        using greatest(PageSize, 0), (greatest(PageIndex, 1) - 1) * greatest(PageSize, 0);
    return c;
end $$;

-- reason: nouser (no live user with that code), pError (wrong password),
-- stop (Empl_Status 1), access (userrgid is then the user's group).
-- userrgid and reason are INOUT with defaults, so the call works whether or
-- not the caller passes the output parameters along.
create function z_User_Login(loginid varchar, password varchar,
                             inout userrgid int default null, inout reason varchar default null)
language plpgsql as $$
#variable_conflict use_variable
declare
    u Tbl_SysUser_Info;
begin
    userrgid := 0;
    select * into u from Tbl_SysUser_Info t
     where t.Empl_Code = loginid and t.Empl_Status <> 99
     order by t.ID desc limit 1;
    if not found then
        reason := 'nouser';
    elsif u.Empl_PassWord is distinct from password then
        reason := 'pError';
    elsif u.Empl_Status = 1 then
        reason := 'stop';
    else
        reason := 'access';
        userrgid := u.Empl_RGroupID;
    end if;
end $$;

------------------------------------------------------------------------------
-- Organisations
------------------------------------------------------------------------------

-- Opera_ID 0 inserts, else updates that row; returns the saved row.
create function Pro_Mech_InfoManager(Mech_Code varchar, Mech_Name varchar, Mech_Address varchar,
                                     Mech_Manager varchar, Mech_Tel varchar, Mech_Mail varchar,
                                     Mech_FathID int, Mech_MarkInfo varchar, Opera_ID int)
returns refcursor language plpgsql as $$
#variable_conflict use_variable
declare
    new_id int := Opera_ID;
    c      refcursor;
begin
    if Opera_ID = 0 then
        insert into Tbl_Mech_Info (Mech_Code, Mech_Name, Mech_Address, Mech_Manager, Mech_Tel,
                                   Mech_Mail, Mech_FathID, Mech_MarkInfo)
        values (Mech_Code, Mech_Name, Mech_Address, Mech_Manager, Mech_Tel,
                Mech_Mail, Mech_FathID, Mech_MarkInfo)
        returning ID into new_id;
    else
        update Tbl_Mech_Info t
           set Mech_Code = Mech_Code, Mech_Name = Mech_Name, Mech_Address = Mech_Address,
               Mech_Manager = Mech_Manager, Mech_Tel = Mech_Tel, Mech_Mail = Mech_Mail,
               Mech_FathID = Mech_FathID, Mech_MarkInfo = Mech_MarkInfo
         where t.ID = Opera_ID;
    end if;
    open c for select * from Tbl_Mech_Info t where t.ID = new_id;
    return c;
end $$;

-- Opera_ID 1: the organisation and all below it; 0: it alone, its
-- sub-organisations move to its parent.
create function Pro_Mech_InfoDel(Mech_ID int, Opera_ID int)
returns void language plpgsql as $$
#variable_conflict use_variable
begin
    if Opera_ID = 1 then
        update Tbl_Mech_Info t set Mech_Status = 99
         where t.ID in (select d.ID from dbo.f_getChild(Mech_ID) d);
    else
        update Tbl_Mech_Info t
           set Mech_FathID = (select p.Mech_FathID from Tbl_Mech_Info p where p.ID = Mech_ID)
         where t.Mech_FathID = Mech_ID;
        update Tbl_Mech_Info t set Mech_Status = 99 where t.ID = Mech_ID;
    end if;
end $$;

create function Pro_Mech_GetNameByID(Mech_ID int)
returns setof varchar language sql stable as $$
    select t.Mech_Name from Tbl_Mech_Info t where t.ID = Mech_ID
$$;

------------------------------------------------------------------------------
-- Users
------------------------------------------------------------------------------

-- Refuses a code that another live user has. Opera_ID 0 inserts, adds the new ID
-- to its group's RGroup_EmplIDList and creates its root folder. Else updates
-- that row, leaving the password alone, and moves the ID between the groups.
create function Pro_SysUser_InfoManager(Empl_Code varchar, Empl_PassWord varchar, Empl_Name varchar,
                                        Empl_Position varchar, Empl_MethID int, Empl_RGroupID int,
                                        Opera_ID int)
returns void language plpgsql as $$
#variable_conflict use_variable
declare
    user_id   int := Opera_ID;
    old_group int;
begin
    if exists (select 1 from Tbl_SysUser_Info t
                where t.Empl_Code = Empl_Code and t.Empl_Status <> 99 and t.ID <> Opera_ID) then
        raise exception '用户编码已存在，请换一个编码';
    end if;

    if Opera_ID = 0 then
        insert into Tbl_SysUser_Info (Empl_Code, Empl_PassWord, Empl_Name, Empl_Position,
                                      Empl_MethID, Empl_RGroupID)
        values (Empl_Code, Empl_PassWord, Empl_Name, Empl_Position, Empl_MethID, Empl_RGroupID)
        returning ID into user_id;

        insert into Tbl_File_Info (Empl_Code, Fath_ID, File_Type, File_Size, File_SaveName, File_RealName)
        values (Empl_Code, 0, 0, '0.00M', Empl_Name, Empl_Name);
    else
        select t.Empl_RGroupID into old_group from Tbl_SysUser_Info t where t.ID = Opera_ID;

        update Tbl_SysUser_Info t
           set Empl_Code = Empl_Code, Empl_Name = Empl_Name, Empl_Position = Empl_Position,
               Empl_MethID = Empl_MethID, Empl_RGroupID = Empl_RGroupID
         where t.ID = Opera_ID;

        if old_group = Empl_RGroupID then
            return;
        end if;
        update Tbl_RightGroup_Info g
           set RGroup_EmplIDList = replace(g.RGroup_EmplIDList, ',' || user_id || ',', ',')
         where g.ID = old_group;
    end if;

    update Tbl_RightGroup_Info g
       set RGroup_EmplIDList = coalesce(nullif(g.RGroup_EmplIDList, ''), ',') || user_id || ','
     where g.ID = Empl_RGroupID
       and position(',' || user_id || ',' in g.RGroup_EmplIDList) = 0;
end $$;

-- Whenever a user is marked deleted (Empl_Status 99), by whatever statement,
-- its ID leaves the groups' lists.
create function Tri_SysUser_Deleted()
returns trigger language plpgsql as $$
begin
    update Tbl_RightGroup_Info g
       set RGroup_EmplIDList = replace(g.RGroup_EmplIDList, ',' || new.ID || ',', ',')
     where position(',' || new.ID || ',' in g.RGroup_EmplIDList) > 0;
    return null;
end $$;

create trigger Tri_SysUser_Deleted after update of Empl_Status on Tbl_SysUser_Info
for each row when (new.Empl_Status = 99) execute function Tri_SysUser_Deleted();

-- Marks the user deleted; the trigger above takes its ID out of the groups' lists.
create function Pro_SysUser_InfoDel(Empl_ID int)
returns void language plpgsql as $$
#variable_conflict use_variable
begin
    update Tbl_SysUser_Info t set Empl_Status = 99 where t.ID = Empl_ID;
end $$;

create function Pro_SysUser_EditPassWork(Empl_Code varchar, Empl_PassWord varchar)
returns void language plpgsql as $$
#variable_conflict use_variable
begin
    update Tbl_SysUser_Info t set Empl_PassWord = Empl_PassWord
     where t.Empl_Code = Empl_Code and t.Empl_Status <> 99;
end $$;

create function Pro_SysUser_SetPass(Empl_ID int, sNew_Pass varchar)
returns void language plpgsql as $$
#variable_conflict use_variable
begin
    update Tbl_SysUser_Info t set Empl_PassWord = sNew_Pass where t.ID = Empl_ID;
end $$;

create function Pro_Manager_GetNameByCode(Empl_Code varchar)
returns setof varchar language sql stable as $$
    select t.Empl_Name from Tbl_SysUser_Info t
     where t.Empl_Code = Pro_Manager_GetNameByCode.Empl_Code
     order by (t.Empl_Status = 99), t.ID desc limit 1
$$;

create function Pro_Manager_GetNameByID(Empl_ID int)
returns setof varchar language sql stable as $$
    select t.Empl_Name from Tbl_SysUser_Info t where t.ID = Empl_ID
$$;

------------------------------------------------------------------------------
-- Rights groups
------------------------------------------------------------------------------

-- Opera_ID 0 inserts with no menus and no users, else renames that group.
create function Pro_RightGroup_InfoManager(RGroup_Name varchar, Opera_ID int)
returns void language plpgsql as $$
#variable_conflict use_variable
begin
    if Opera_ID = 0 then
        insert into Tbl_RightGroup_Info (RGroup_Name, RGroup_RList, RGroup_EmplIDList)
        values (RGroup_Name, '', ',');
    else
        update Tbl_RightGroup_Info t set RGroup_Name = RGroup_Name where t.ID = Opera_ID;
    end if;
end $$;

-- Stores the menu list, as 1,12.
create function Pro_RightGroup_RightSet(RGroup_RList varchar, RGroup_ID int)
returns void language plpgsql as $$
#variable_conflict use_variable
begin
    update Tbl_RightGroup_Info t set RGroup_RList = RGroup_RList where t.ID = RGroup_ID;
end $$;

-- SubInfo names the group's ID @Mech_ID.
create function Pro_RGroup_GetNameByID(Mech_ID int)
returns setof varchar language sql stable as $$
    select t.RGroup_Name from Tbl_RightGroup_Info t where t.ID = Mech_ID
$$;

------------------------------------------------------------------------------
-- Menus and item categories
------------------------------------------------------------------------------

create function Pro_SysMenu_InfoManager(Menu_Order int, Menu_Menu int, Menu_Fath int, Menu_No int,
                                        Menu_Name varchar, Menu_Url varchar, Opera_ID int)
returns void language plpgsql as $$
#variable_conflict use_variable
begin
    if Opera_ID = 0 then
        insert into Tbl_SysMenu_Info (Menu_Order, Menu_Menu, Menu_Fath, Menu_No, Menu_Name, Menu_Url)
        values (Menu_Order, Menu_Menu, Menu_Fath, Menu_No, Menu_Name, Menu_Url);
    else
        update Tbl_SysMenu_Info t
           set Menu_Order = Menu_Order, Menu_Menu = Menu_Menu, Menu_Fath = Menu_Fath,
               Menu_No = Menu_No, Menu_Name = Menu_Name, Menu_Url = Menu_Url
         where t.ID = Opera_ID;
    end if;
end $$;

-- Marks the menu and all below it deleted.
create function Pro_SysMenu_InfoDel(Menu_ID int)
returns void language plpgsql as $$
#variable_conflict use_variable
begin
    update Tbl_SysMenu_Info t set Menu_Status = 99
     where t.ID in (select d.ID from dbo.f_getSysMenuChild(Menu_ID) d);
end $$;

create function Pro_SysAutoItems_InfoManager(Item_Name varchar, Item_FathID int, Opera_ID int)
returns void language plpgsql as $$
#variable_conflict use_variable
begin
    if Opera_ID = 0 then
        insert into Tbl_SysAutoItems_Info (Item_Name, Item_FathID) values (Item_Name, Item_FathID);
    else
        update Tbl_SysAutoItems_Info t set Item_Name = Item_Name, Item_FathID = Item_FathID
         where t.ID = Opera_ID;
    end if;
end $$;

-- SubInfo names the item's ID @Mech_ID.
create function Pro_AutoItem_GetNameByID(Mech_ID int)
returns setof varchar language sql stable as $$
    select t.Item_Name from Tbl_SysAutoItems_Info t where t.ID = Mech_ID
$$;

------------------------------------------------------------------------------
-- Customers, their addresses, activities
------------------------------------------------------------------------------

create function Pro_Custom_InfoManager(Cust_Code varchar, Cust_Name varchar, Cust_Tel varchar,
                                       Cust_Phone varchar, Cust_Mail varchar, Cust_Area varchar,
                                       Cust_VIP int, Cust_JSLeader int, Cust_Sex varchar,
                                       Cust_QQ varchar, Cust_AiHao text, Cust_BirthDay varchar,
                                       Cust_Company varchar, Cust_MarkInfo text, Opera_ID int)
returns void language plpgsql as $$
#variable_conflict use_variable
begin
    if Opera_ID = 0 then
        insert into Tbl_Custom_Info (Cust_Code, Cust_Name, Cust_Tel, Cust_Phone, Cust_Mail, Cust_Area,
                                     Cust_VIP, Cust_JSLeader, Cust_Sex, Cust_QQ, Cust_AiHao,
                                     Cust_BirthDay, Cust_Company, Cust_MarkInfo)
        values (Cust_Code, Cust_Name, Cust_Tel, Cust_Phone, Cust_Mail, Cust_Area,
                Cust_VIP, Cust_JSLeader, Cust_Sex, Cust_QQ, Cust_AiHao,
                Cust_BirthDay, Cust_Company, Cust_MarkInfo);
    else
        update Tbl_Custom_Info t
           set Cust_Code = Cust_Code, Cust_Name = Cust_Name, Cust_Tel = Cust_Tel,
               Cust_Phone = Cust_Phone, Cust_Mail = Cust_Mail, Cust_Area = Cust_Area,
               Cust_VIP = Cust_VIP, Cust_JSLeader = Cust_JSLeader, Cust_Sex = Cust_Sex,
               Cust_QQ = Cust_QQ, Cust_AiHao = Cust_AiHao, Cust_BirthDay = Cust_BirthDay,
               Cust_Company = Cust_Company, Cust_MarkInfo = Cust_MarkInfo
         where t.ID = Opera_ID;
    end if;
end $$;

-- Cust_AddDefault 1 makes this address its customer's only default.
create function Pro_CustAddress_InfoManager(Cust_ID int, Cust_Address varchar, Cust_AddressType varchar,
                                            Cust_LinkMan varchar, Cust_LinkManTel varchar,
                                            Cust_AddDefault int, Cust_BaoZhuang varchar,
                                            Cust_YouJi varchar, Opera_ID int)
returns void language plpgsql as $$
#variable_conflict use_variable
declare
    address_id int := Opera_ID;
begin
    if Opera_ID = 0 then
        insert into Tbl_CustAddress_Info (Cust_ID, Cust_Address, Cust_AddressType, Cust_LinkMan,
                                          Cust_LinkManTel, Cust_AddDefault, Cust_BaoZhuang, Cust_YouJi)
        values (Cust_ID, Cust_Address, Cust_AddressType, Cust_LinkMan,
                Cust_LinkManTel, Cust_AddDefault, Cust_BaoZhuang, Cust_YouJi)
        returning ID into address_id;
    else
        update Tbl_CustAddress_Info t
           set Cust_ID = Cust_ID, Cust_Address = Cust_Address, Cust_AddressType = Cust_AddressType,
               Cust_LinkMan = Cust_LinkMan, Cust_LinkManTel = Cust_LinkManTel,
               Cust_AddDefault = Cust_AddDefault, Cust_BaoZhuang = Cust_BaoZhuang,
               Cust_YouJi = Cust_YouJi
         where t.ID = Opera_ID;
    end if;

    if Cust_AddDefault = 1 then
        update Tbl_CustAddress_Info t set Cust_AddDefault = 0
         where t.Cust_ID = Cust_ID and t.ID <> address_id and t.Cust_AddDefault <> 0;
    end if;
end $$;

create function Pro_HuoDong_InfoManager(HD_Code varchar, HD_Name varchar, HD_Type varchar,
                                        HD_BeginDate varchar, HD_EndDate varchar, HD_Content text,
                                        HD_JoinList varchar, Opera_ID int)
returns void language plpgsql as $$
#variable_conflict use_variable
begin
    if Opera_ID = 0 then
        insert into Tbl_HuoDong_Info (HD_Code, HD_Name, HD_Type, HD_BeginDate, HD_EndDate,
                                      HD_Content, HD_JoinList)
        values (HD_Code, HD_Name, HD_Type, HD_BeginDate, HD_EndDate, HD_Content, HD_JoinList);
    else
        update Tbl_HuoDong_Info t
           set HD_Code = HD_Code, HD_Name = HD_Name, HD_Type = HD_Type,
               HD_BeginDate = HD_BeginDate, HD_EndDate = HD_EndDate,
               HD_Content = HD_Content, HD_JoinList = HD_JoinList
         where t.ID = Opera_ID;
    end if;
end $$;

------------------------------------------------------------------------------
-- Files
------------------------------------------------------------------------------

-- Opera_ID 0 inserts (status 0, private), else updates that row if it is Empl_Code's.
create function Pro_File_InfoManager(Empl_Code varchar, Fath_ID int, File_Type int, File_Size varchar,
                                     File_SaveName varchar, File_RealName varchar, Opera_ID int)
returns void language plpgsql as $$
#variable_conflict use_variable
begin
    if Opera_ID = 0 then
        insert into Tbl_File_Info (Empl_Code, Fath_ID, File_Type, File_Size, File_SaveName, File_RealName)
        values (Empl_Code, Fath_ID, File_Type, File_Size, File_SaveName, File_RealName);
    else
        update Tbl_File_Info t
           set Fath_ID = Fath_ID, File_Type = File_Type, File_Size = File_Size,
               File_SaveName = File_SaveName, File_RealName = File_RealName
         where t.ID = Opera_ID and t.Empl_Code = Empl_Code;
    end if;
end $$;

-- Marks the folder File_ID and everything below it deleted, only the rows of
-- the user Empl_Code.
create function Pro_File_InfoDel(File_ID int, Empl_Code varchar)
returns void language plpgsql as $$
#variable_conflict use_variable
begin
    update Tbl_File_Info t set File_Status = 99
     where t.ID in (select d.ID from dbo.f_getChildFile(File_ID) d)
       and t.Empl_Code = Empl_Code;
end $$;

-- The user's live root folder.
create function Pro_File_GetBootIDByCode(Empl_Code varchar)
returns setof int language sql stable as $$
    select t.ID from Tbl_File_Info t
     where t.Empl_Code = Pro_File_GetBootIDByCode.Empl_Code
       and t.Fath_ID = 0 and t.File_Type = 0 and t.File_Status <> 99
     order by t.ID desc limit 1
$$;

create function Pro_File_GetFathIDbyID(File_ID int)
returns setof int language sql stable as $$
    select t.Fath_ID from Tbl_File_Info t where t.ID = File_ID
$$;

-- Name_Type 1 gives File_RealName, else File_SaveName.
create function Pro_File_GetSaveNameByID(File_ID int, Name_Type int)
returns setof varchar language sql stable as $$
    select case when Name_Type = 1 then t.File_RealName else t.File_SaveName end
      from Tbl_File_Info t where t.ID = File_ID
$$;

create function Pro_File_GetFileTypeByID(File_ID int)
returns setof int language sql stable as $$
    select t.File_Type from Tbl_File_Info t where t.ID = File_ID
$$;

-- Copies the live row File_ID under New_FathID, and its live rows below it
-- under the copy. Used by Pro_File_MoveManage.
create function File_CopyTree(File_ID int, New_FathID int)
returns void language plpgsql as $$
#variable_conflict use_variable
declare
    copy_id int;
    child   int;
begin
    insert into Tbl_File_Info (Empl_Code, Fath_ID, File_Type, File_Size, File_SaveName,
                               File_RealName, File_Status)
    select t.Empl_Code, New_FathID, t.File_Type, t.File_Size, t.File_SaveName,
           t.File_RealName, t.File_Status
      from Tbl_File_Info t where t.ID = File_ID and t.File_Status <> 99
    returning ID into copy_id;
    if copy_id is null then
        return;
    end if;
    for child in select t.ID from Tbl_File_Info t
                  where t.Fath_ID = File_ID and t.File_Status <> 99 order by t.ID loop
        perform File_CopyTree(child, copy_id);
    end loop;
end $$;

-- File_List holds the IDs as 5,6 (empty and 0 entries are ignored).
-- Move_Type 1 moves those rows under New_FathID; 2 copies them there, a
-- folder with all below it.
create function Pro_File_MoveManage(File_List varchar, New_FathID int, Move_Type int)
returns void language plpgsql as $$
#variable_conflict use_variable
declare
    ids     int[];
    file_id int;
begin
    select coalesce(array_agg(distinct trim(x)::int), '{}') into ids
      from unnest(string_to_array(coalesce(File_List, ''), ',')) as x
     where trim(x) ~ '^[0-9]+$' and trim(x)::int <> 0;

    if Move_Type = 1 then
        update Tbl_File_Info t set Fath_ID = New_FathID where t.ID = any (ids);
    elsif Move_Type = 2 then
        foreach file_id in array ids loop
            perform File_CopyTree(file_id, New_FathID);
        end loop;
    end if;
end $$;

------------------------------------------------------------------------------
-- Seed rows
------------------------------------------------------------------------------

insert into Tbl_Mech_Info (ID, Mech_Code, Mech_Name, Mech_FathID, Mech_MarkInfo)
values (1, '001', '总公司', 0, '根机构');

insert into Tbl_SysAutoItems_Info (ID, Item_Name, Item_FathID)
values (1, '资料分类', 0);

insert into Tbl_SysMenu_Info (ID, Menu_Order, Menu_Menu, Menu_Fath, Menu_No, Menu_Name, Menu_Url) values
    ( 1, 0, 0, 0,  0, '系统菜单',       ''),
    ( 2, 1, 0, 1,  0, '系统设置',       ''),
    ( 3, 1, 1, 2,  1, '菜单管理',       '/SystemSet/Page_SysMenu_Add.aspx'),
    ( 4, 1, 1, 2,  2, '机构维护',       '/SystemSet/Page_Mechanism_Add.aspx'),
    ( 5, 1, 1, 2,  3, '机构列表',       '/SystemSet/Page_Mechanism_List.aspx'),
    ( 6, 1, 1, 2,  4, '权限组维护',     '/SystemSet/Page_RightsGroup_Add.aspx'),
    ( 7, 1, 1, 2,  5, '权限组列表',     '/SystemSet/Page_RightsGroup_List.aspx'),
    ( 8, 1, 1, 2,  6, '权限设置',       '/SystemSet/Page_RightsGroup_Set.aspx'),
    ( 9, 1, 1, 2,  7, '资料分类维护',   '/SystemSet/Page_SysAutoItems_Add.aspx'),
    (10, 1, 1, 2,  8, '资料分类列表',   '/SystemSet/Page_SysAutoItems_Info.aspx'),
    (11, 1, 1, 2,  9, '用户维护',       '/SystemSet/Page_SystemUser_Add.aspx'),
    (12, 1, 1, 2, 10, '用户列表',       '/SystemSet/Page_SystemUser_List.aspx'),
    (13, 1, 1, 2, 11, '修改密码',       '/SystemSet/Page_SystemUser_EditPass.aspx'),
    (14, 2, 0, 1,  0, '文件管理',       ''),
    (15, 2, 1, 14, 1, '我的文件',       '/FileManage/Page_File_List.aspx'),
    (16, 2, 1, 14, 2, '文件夹维护',     '/FileManage/Page_FileFolder_Add.aspx'),
    (17, 2, 1, 14, 3, '上传文件',       '/FileManage/Page_File_Add.aspx');

insert into Tbl_RightGroup_Info (ID, RGroup_Name, RGroup_RList, RGroup_EmplIDList)
values (1, '系统管理员', '1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17', ',1,');

insert into Tbl_SysUser_Info (ID, Empl_Code, Empl_PassWord, Empl_Name, Empl_Position, Empl_MethID, Empl_RGroupID)
values (1, 'admin', 'admin', '管理员', '系统管理员', 1, 1);

insert into Tbl_File_Info (ID, Empl_Code, Fath_ID, File_Type, File_Size, File_SaveName, File_RealName)
values (1, 'admin', 0, 0, '0.00M', '管理员', '管理员');

-- the seeds gave explicit IDs: move the sequences past them
select setval(pg_get_serial_sequence('tbl_mech_info', 'id'), 1),
       setval(pg_get_serial_sequence('tbl_sysautoitems_info', 'id'), 1),
       setval(pg_get_serial_sequence('tbl_sysmenu_info', 'id'), 17),
       setval(pg_get_serial_sequence('tbl_rightgroup_info', 'id'), 1),
       setval(pg_get_serial_sequence('tbl_sysuser_info', 'id'), 1),
       setval(pg_get_serial_sequence('tbl_file_info', 'id'), 1);
