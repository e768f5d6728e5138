-- The GR module's database: its tables, views and stored procedures, and the few rows that the
-- screens need before anything is entered. Runs on SQL Server, and on the SQL Server stand-in
-- (stubs/SqlServer), which loads it at start.

-- ---- this module: repair application forms ----
create table arepapph (
  repappfno nvarchar(20) not null primary key, repappfref nvarchar(50), dodt datetime, doby nvarchar(20),
  custno nvarchar(20), createby nvarchar(20), createdt datetime default getdate(), lasteditby nvarchar(20),
  lasteditdt datetime default getdate(), curcode nvarchar(10), remark nvarchar(500), dook bit not null default 0,
  zhuanno nvarchar(20) default '')
GO
create table arepapphist (repappfno nvarchar(20), funcno nvarchar(30), editmode nvarchar(2), dook bit, dotype nvarchar(30), histdt datetime default getdate())
GO
create table arepappi (
  seqno uniqueidentifier not null primary key default newid(), repappfno nvarchar(20), orefno nvarchar(20), osortno nvarchar(10),
  oseqno varchar(38), partno nvarchar(30), sortno int, opartno nvarchar(30), areastyle nvarchar(50), qty float default 0,
  unit nvarchar(10), unitrate float default 1, oprice float default 0, salerate float default 100, osum float default 0,
  psum float default 0, remark nvarchar(500), batno nvarchar(30), sboxno nvarchar(20), eboxno nvarchar(20), boxtype nvarchar(20),
  packtpno nvarchar(20), boxnw nvarchar(20), boxqty nvarchar(20), sidcode2 nvarchar(50), area2 nvarchar(50), jhno nvarchar(30),
  createby nvarchar(20), createdt datetime default getdate(), lasteditby nvarchar(20), lasteditdt datetime default getdate(),
  excrate float default 1, changedays nvarchar(10), repairdays nvarchar(10), duedate datetime, shiptono nvarchar(20),
  filename nvarchar(200), filetype nvarchar(50), note nvarchar(max), pic varbinary(max), finqty float default 0)
GO

-- ---- repair approvals ----
create table arepapprih (
  repapprino nvarchar(20) not null primary key, repappriref nvarchar(50), dodt datetime, doby nvarchar(20), custno nvarchar(20),
  createby nvarchar(20), createdt datetime default getdate(), lasteditby nvarchar(20), lasteditdt datetime default getdate(),
  curcode nvarchar(10), taxrate float default 0, psum float default 0, ptax float default 0, ptot float default 0,
  osum float default 0, otax float default 0, otot float default 0, otaxchg float default 0, taxtype nvarchar(10),
  excrate float default 1, histno nvarchar(20), dook bit not null default 0, duedate datetime)
GO
create table arepapprihist (repapprino nvarchar(20), funcno nvarchar(30), editmode nvarchar(2), dook bit, dotype nvarchar(30), histdt datetime default getdate())
GO
create table arepapprii (
  seqno uniqueidentifier not null primary key default newid(), repapprino nvarchar(20), orefno nvarchar(20), osortno nvarchar(10),
  oseqno varchar(38), partno nvarchar(30), sortno int, opartno nvarchar(30), areastyle nvarchar(50), qty float default 0,
  unit nvarchar(10), unitrate float default 1, oprice float default 0, salerate float default 100, osum float default 0,
  psum float default 0, remark nvarchar(500), batno nvarchar(30), sboxno nvarchar(20), eboxno nvarchar(20), boxtype nvarchar(20),
  packtpno nvarchar(20), boxnw nvarchar(20), boxqty nvarchar(20), sidcode2 nvarchar(50), area2 nvarchar(50), otsendno nvarchar(20),
  createby nvarchar(20), createdt datetime default getdate(), lasteditby nvarchar(20), lasteditdt datetime default getdate(),
  excrate float default 1, changedays nvarchar(10), repairdays nvarchar(10), zhuan bit not null default 0,
  finished bit not null default 0, duedate datetime, jhno nvarchar(30), shiptono nvarchar(20), taxprice float default 0,
  etot float default 0, utot float default 0, mtot float default 0, openbom bit not null default 0, finqty float default 0,
  filename nvarchar(200), filetype nvarchar(50), note nvarchar(max), pic varbinary(max))
GO
create table arepappribom (
  seqno uniqueidentifier not null primary key default newid(), oseqno varchar(38), repapprino nvarchar(20), sortno int,
  cpartno nvarchar(30), partdesc nvarchar(200), partno nvarchar(30), qty float default 0, unit nvarchar(10), routetype nvarchar(2) default '',
  lev int default 1, remark nvarchar(500), createby nvarchar(20), createdt datetime default getdate(), lasteditby nvarchar(20),
  lasteditdt datetime default getdate(), vendno nvarchar(20), shiptono nvarchar(20), unitrate float default 1, leaddays float default 0,
  sizes nvarchar(100), curcode nvarchar(10), exrate float default 1, batproddays float default 0, puprice float default 0,
  price float default 0, proddays float default 0, dayqty float default 0)
GO
create table arepapprires (
  seqno uniqueidentifier not null primary key default newid(), oseqno varchar(38), repapprino nvarchar(20), sortno int,
  cpartno nvarchar(30), partdesc nvarchar(200), partno nvarchar(30), qty float default 0, unit nvarchar(10), routetype nvarchar(2) default '',
  lev int default 1, remark nvarchar(500), createby nvarchar(20), createdt datetime default getdate(), lasteditby nvarchar(20),
  lasteditdt datetime default getdate(), vendno nvarchar(20), shiptono nvarchar(20), unitrate float default 1, leaddays float default 0,
  sizes nvarchar(100), curcode nvarchar(10), exrate float default 1, batproddays float default 0, puprice float default 0,
  price float default 0, proddays float default 0, dayqty float default 0, persum float default 0, fysum float default 0,
  devsum float default 0, othsum float default 0, oprice float default 0, ifapsset int not null default 0)
GO
create table arepappriresaps (
  seqno uniqueidentifier not null primary key default newid(), oseqno varchar(38), cpartno nvarchar(30), partno nvarchar(30),
  sortno int, macno nvarchar(20), psnum float default 0, createby nvarchar(20), createdt datetime default getdate(),
  lasteditby nvarchar(20), lasteditdt datetime default getdate(), odno nvarchar(20))
GO

-- ---- requirements ----
create table arepapprireqi (
  seqno uniqueidentifier not null primary key default newid(), compid nvarchar(20), partno nvarchar(30), partdesc nvarchar(200),
  ppartno nvarchar(30), lev int default 1, reqqty float default 0, oprice float default 0, batno nvarchar(30), curcode nvarchar(10),
  exrate float default 1, unit nvarchar(10), unitrate float default 1, shiptono nvarchar(20), vendno nvarchar(20), duedt datetime,
  goodqty float default 0, onpuqty float default 0, onpdqty float default 0, notget float default 0, ordoutqty float default 0,
  lowstock float default 0, lowbatch float default 0, odno nvarchar(20), oseqno varchar(38), osortno nvarchar(10),
  routetype nvarchar(2) default '', remark nvarchar(500), createby nvarchar(20), createdt datetime default getdate(),
  lasteditby nvarchar(20), lasteditdt datetime default getdate(), puprice float default 0, tuprice int default 1,
  dayqty float default 0, persum float default 0, fysum float default 0, devsum float default 0, othsum float default 0,
  ifapsset int not null default 0, sizes nvarchar(100))
GO
create table arepapprireqiaps (
  seqno uniqueidentifier not null primary key default newid(), oseqno varchar(38), cpartno nvarchar(30), partno nvarchar(30),
  sortno int, macno nvarchar(20), psnum float default 0)
GO

-- ---- shipments ----
create table arepappsendh (
  repapposno nvarchar(20) not null primary key, repapposref nvarchar(50), dodt datetime, doby nvarchar(20), duedt datetime,
  custno nvarchar(20), curcode nvarchar(10), excrate float default 1, taxtype nvarchar(10), taxrate float default 0,
  shiptono nvarchar(20), shipaddr nvarchar(200), remark nvarchar(500), note1 nvarchar(500), note2 nvarchar(500),
  psum float default 0, ptax float default 0, ptot float default 0, osum float default 0, otax float default 0,
  otot float default 0, otaxchg float default 0, invoiceno nvarchar(30), fapiao nvarchar(30), fattn nvarchar(50),
  ffrom nvarchar(50), fto nvarchar(50), ftran float default 0, fsecure float default 0, fcust float default 0,
  fpostal float default 0, fhowto nvarchar(50), fshiptime datetime, fproc float default 0, lcbank nvarchar(100),
  fnote nvarchar(500), packnote1 nvarchar(500), packnote2 nvarchar(500), packnote3 nvarchar(500), createby nvarchar(20),
  createdt datetime default getdate(), lasteditby nvarchar(20), lasteditdt datetime default getdate(), volno nvarchar(20),
  ptaxchg float default 0, dook bit not null default 0, cpno nvarchar(30) default '')
GO
create table arepappsendhist (repapposno nvarchar(20), funcno nvarchar(30), editmode nvarchar(2), dook bit, dotype nvarchar(30), histdt datetime default getdate())
GO
create table arepappsendi (
  seqno uniqueidentifier not null primary key default newid(), oseqno varchar(38), osortno nvarchar(10), repapposno nvarchar(20),
  partno nvarchar(30), partdesc nvarchar(200), sortno int, opartno nvarchar(30), areastyle nvarchar(50), qty float default 0,
  unit nvarchar(10), unitrate float default 1, oprice float default 0, salerate float default 100, remark nvarchar(500),
  osum float default 0, psum float default 0, batno nvarchar(30), sboxno nvarchar(20), eboxno nvarchar(20), boxtype nvarchar(20),
  packtpno nvarchar(20), boxnw nvarchar(20), boxqty nvarchar(20), sidcode2 nvarchar(50), area2 nvarchar(50), orefno nvarchar(20),
  createby nvarchar(20), createdt datetime default getdate(), lasteditby nvarchar(20), lasteditdt datetime default getdate(),
  oreftype nvarchar(20), fmvendno nvarchar(20), jhno nvarchar(30), taxprice float default 0)
GO

-- ---- other modules: parts, units, customers, vendors, orders, stock, workflow, accounting ----
create table abaunit (unitno nvarchar(10) not null primary key, unitdesc nvarchar(50))
GO
create table abaprodtype (mattpno nvarchar(20) not null primary key, mattpdesc nvarchar(50), outstoacno nvarchar(20))
GO
create table abaproddocu (
  partno nvarchar(30) not null primary key, partdesc nvarchar(200), unit nvarchar(10), sizes nvarchar(100),
  perdsdate datetime, perdedate datetime, mattpno nvarchar(20), acno nvarchar(20), linprice float default 0)
GO
create table abaprodunit (partno nvarchar(30) not null, unit nvarchar(10) not null, unitrate float default 1, primary key (partno, unit))
GO
create table ababomh (partno nvarchar(30) not null primary key, remark nvarchar(500))
GO
create table ababomi (
  seqno uniqueidentifier not null primary key default newid(), partno nvarchar(30), sortno int, cpartno nvarchar(30),
  qty float default 1, unit nvarchar(10), routetype nvarchar(2) default '', vendno nvarchar(20), remark nvarchar(500))
GO
create table abaprodchk (partno nvarchar(30) not null primary key)
GO
create table abapackh (
  packno nvarchar(20) not null primary key, packdesc nvarchar(100), pcsizes nvarchar(50), inboxsizes nvarchar(50),
  outboxsizes nvarchar(50), boxqty float default 0, boxweight float default 0, cute float default 0, ctnqty float default 0,
  remark nvarchar(500), remark2 nvarchar(500))
GO
create table apsmachine (macno nvarchar(20) not null primary key, macdesc nvarchar(100))
GO
create table aaccust (
  custno nvarchar(20) not null primary key, custname nvarchar(100), taxtype nvarchar(10), tax float default 0,
  monthtran bit not null default 0, acno nvarchar(20))
GO
create table aacvend (vendno nvarchar(20) not null primary key, vendname nvarchar(100), storetype nvarchar(10))
GO
create table astxlstore (vendno nvarchar(20) not null, partno nvarchar(30) not null, qty float default 0, primary key (vendno, partno))
GO
create table aodorderh (odno nvarchar(20) not null primary key, custno nvarchar(20), lasteditdt datetime default getdate())
GO
create table aodorderi (
  seqno uniqueidentifier not null primary key default newid(), odno nvarchar(20), sortno int, packtpno nvarchar(20),
  partno nvarchar(30), batno nvarchar(30), qty float default 0, boxtype nvarchar(20), sboxno nvarchar(20), eboxno nvarchar(20),
  lasteditdt datetime default getdate())
GO
create table aodorderipack (
  seqno uniqueidentifier not null primary key default newid(), oseqno varchar(38), odno nvarchar(20), sortno int,
  cpartno nvarchar(30), partdesc nvarchar(200), partno nvarchar(30), qty float default 0, unit nvarchar(10), routetype nvarchar(2) default '',
  lev int default 1, remark nvarchar(500), createby nvarchar(20), createdt datetime default getdate(), lasteditby nvarchar(20),
  lasteditdt datetime default getdate(), vendno nvarchar(20), shiptono nvarchar(20), unitrate float default 1, leaddays float default 0,
  sizes nvarchar(100), curcode nvarchar(10), exrate float default 1, batproddays float default 0, puprice float default 0,
  price float default 0, proddays float default 0, dayqty float default 0)
GO
create table aodorderreqi (seqno uniqueidentifier not null primary key default newid())
GO
create table aodreqtempi (seqno uniqueidentifier not null primary key default newid())
GO
create table apdbat (batno nvarchar(30) not null primary key)
GO
create table apdplani (seqno uniqueidentifier not null primary key default newid(), batno nvarchar(30))
GO
create table apdplanreqi (seqno uniqueidentifier not null primary key default newid())
GO
create table apdbatmati (seqno uniqueidentifier not null primary key default newid())
GO
create table apdreqmath (
  reqmat_no nvarchar(20) not null primary key, doby nvarchar(20), dodt datetime, createby nvarchar(20),
  createdt datetime default getdate(), lasteditby nvarchar(20), lasteditdt datetime default getdate(), reqtype nvarchar(10),
  dook bit not null default 0)
GO
create table apdreqmathist (reqmat_no nvarchar(20), funcno nvarchar(30), editmode nvarchar(2), dook bit, dotype nvarchar(30), histdt datetime default getdate())
GO
create table apdreqmati (
  seqno uniqueidentifier not null primary key default newid(), reqmat_no nvarchar(20), compid nvarchar(20), partno nvarchar(30),
  partdesc nvarchar(200), ppartno nvarchar(30), lev int default 1, reqqty float default 0, oprice float default 0, batno nvarchar(30),
  curcode nvarchar(10), exrate float default 1, unit nvarchar(10), unitrate float default 1, shiptono nvarchar(20), vendno nvarchar(20),
  duedt datetime, goodqty float default 0, onpuqty float default 0, onpdqty float default 0, notget float default 0,
  ordoutqty float default 0, lowstock float default 0, lowbatch float default 0, odno nvarchar(20), oseqno varchar(38),
  osortno nvarchar(10), routetype nvarchar(2), remark nvarchar(500), createby nvarchar(20), createdt datetime default getdate(),
  lasteditby nvarchar(20), lasteditdt datetime default getdate(), puprice float default 0, tuprice int default 1,
  tranfrom nvarchar(30), dodt datetime, tranref nvarchar(30), dayqty float default 0, persum float default 0, fysum float default 0,
  devsum float default 0, othsum float default 0, odreqseqno varchar(38), ifapsset int not null default 0, sizes nvarchar(100))
GO
create table apdreqmatiaps (
  seqno uniqueidentifier not null primary key default newid(), oseqno varchar(38), cpartno nvarchar(30), partno nvarchar(30),
  sortno int, macno nvarchar(20), psnum float default 0, createby nvarchar(20), lasteditby nvarchar(20), reqmat_no nvarchar(20))
GO
create table abxjhpartno (
  seqno uniqueidentifier not null primary key default newid(), oseqno varchar(38), odno nvarchar(20), partno nvarchar(30),
  cpartno nvarchar(30), qty float default 0, unit nvarchar(10), createby nvarchar(20), createdt datetime default getdate())
GO
create table apdprodh (
  pdno nvarchar(20) not null primary key, pdref nvarchar(50), dodt datetime, duedt datetime, vendno nvarchar(20), curcode nvarchar(10),
  excrate float default 1, osum float default 0, psum float default 0, otot float default 0, ptot float default 0,
  createby nvarchar(20), createdt datetime default getdate(), lasteditby nvarchar(20), lasteditdt datetime default getdate(),
  dook bit not null default 0)
GO
create table apdprodi (
  seqno uniqueidentifier not null primary key default newid(), pdno nvarchar(20), sortno int, partno nvarchar(30),
  partdesc nvarchar(200), pdqty float default 0, unit nvarchar(10), unitrate float default 1, oprice float default 0,
  osum float default 0, psum float default 0, duedt datetime, orefno nvarchar(20), oreftype nvarchar(20),
  reqmatseqno varchar(38), createby nvarchar(20), createdt datetime default getdate())
GO
create table apupurh (
  puno nvarchar(20) not null primary key, puref nvarchar(50), dodt datetime, duedt datetime, vendno nvarchar(20), curcode nvarchar(10),
  excrate float default 1, osum float default 0, psum float default 0, otot float default 0, ptot float default 0,
  putype nvarchar(10), pufrom nvarchar(10), createby nvarchar(20), createdt datetime default getdate(), lasteditby nvarchar(20),
  lasteditdt datetime default getdate(), dook bit not null default 0)
GO
create table apupuri (
  seqno uniqueidentifier not null primary key default newid(), puno nvarchar(20), sortno int, partno nvarchar(30),
  partdesc nvarchar(200), qty float default 0, unit nvarchar(10), unitrate float default 1, oprice float default 0,
  osum float default 0, psum float default 0, duedate datetime, tovendno nvarchar(20), orefno nvarchar(20), oreftype nvarchar(20),
  reqmatseqno varchar(38), createby nvarchar(20), createdt datetime default getdate())
GO
create table aotsendh (otsendno nvarchar(20) not null primary key, dodt datetime, excrate float default 1)
GO
create table aotsendi (
  seqno uniqueidentifier not null primary key default newid(), otsendno nvarchar(20), sortno int, partno nvarchar(30),
  fmvendno nvarchar(20), qty float default 0, unit nvarchar(10), unitrate float default 1, oprice float default 0, remark nvarchar(500))
GO
create table asyalert (
  seqno uniqueidentifier not null primary key default newid(), refno nvarchar(30), funcno nvarchar(30), reffld nvarchar(30),
  dotype nvarchar(30), refby nvarchar(20), refcreateby nvarchar(20), remark nvarchar(500), createdt datetime default getdate())
GO
-- document numbers: the last running number per key and day
create table asyseqno (seqkey nvarchar(40) not null, seqdate nvarchar(8) not null, lastno int not null, primary key (seqkey, seqdate))
GO
-- the steps of each function's approval flow; a function without steps confirms its documents at once
create table asyflowstep (funcno nvarchar(30) not null, stepno int not null, dotype nvarchar(30), primary key (funcno, stepno))
GO
-- what the portal shows of the documents
create table abieip (
  refno nvarchar(30) not null, funcno nvarchar(30) not null, status nvarchar(10), remark nvarchar(500),
  createdt datetime default getdate(), lasteditdt datetime default getdate(), primary key (refno, funcno))
GO
create table asydellog (
  seqno uniqueidentifier not null primary key default newid(), refno nvarchar(30), funcno nvarchar(30), userno nvarchar(20),
  remark nvarchar(500), createdt datetime default getdate())
GO
create table asycomppara1 (inouttocp bit not null default 0, recvouacno nvarchar(20), outtaxacno nvarchar(20))
GO
create table asycomppara2 (odbatnolike int default 1, outqtyover bit not null default 0, outpriceover bit not null default 0, outqtyoversto bit not null default 0)
GO
create table aaccur (curcode nvarchar(10) not null primary key, curdesc nvarchar(50), excrate float default 1, isbase bit not null default 0)
GO
create table aacvol (volno nvarchar(20) not null primary key, voldesc nvarchar(50))
GO
create table aacvoluser (volno nvarchar(20) not null, userno nvarchar(20) not null, primary key (volno, userno))
GO
create table aottax (taxtype nvarchar(10) not null primary key, taxdesc nvarchar(50), taxrate float default 0)
GO
create table aaccpp (
  cpno nvarchar(30) not null primary key, volno nvarchar(20), custno nvarchar(20), curtype int, dodt datetime,
  pcredit float default 0, pdebit float default 0, createby nvarchar(20), createdt datetime default getdate(), lasteditby nvarchar(20),
  lasteditdt datetime default getdate(), dook bit not null default 0, fromtable nvarchar(30), fromfld nvarchar(30),
  fromref nvarchar(30), cpnofld nvarchar(30), brec float default 0, crec float default 0, drec float default 0, erec float default 0)
GO
create table aaccpi (
  seqno uniqueidentifier not null primary key default newid(), cpno nvarchar(30), sortno int, acno nvarchar(40),
  odebit float default 0, ocredit float default 0, curcode nvarchar(10), exrate float default 1, pdebit float default 0,
  pcredit float default 0, qty float default 0, price float default 0, partno nvarchar(30), remark nvarchar(500),
  createby nvarchar(20), lasteditby nvarchar(20))
GO
create table aaccpidohist (cpno nvarchar(30), histdt datetime default getdate(), userno nvarchar(20))
GO

-- ---- views: the base tables joined to the names that the screens show ----
create view arepapph_v as
  select a.*, c.custname from arepapph a left outer join aaccust c on a.custno = c.custno
GO
create view arepappi_v as
  select a.*, b.partdesc, u.unitdesc from arepappi a left outer join abaproddocu b on a.partno = b.partno
  left outer join abaunit u on a.unit = u.unitno
GO
create view arepapprih_v as
  select a.*, c.custname from arepapprih a left outer join aaccust c on a.custno = c.custno
GO
create view arepapprii_v as
  select a.*, b.partdesc, u.unitdesc from arepapprii a left outer join abaproddocu b on a.partno = b.partno
  left outer join abaunit u on a.unit = u.unitno
GO
create view arepappsendlist_v as
  select a.*, c.custname from arepappsendh a left outer join aaccust c on a.custno = c.custno
GO
create view arepappsendi_v as
  select a.*, u.unitdesc from arepappsendi a left outer join abaunit u on a.unit = u.unitno
GO
-- the approval lines that can be shipped: the approval's state, customer and dates with each line
create view arepappsend_v as
  select a.seqno, a.repapprino, a.sortno, a.partno, b.partdesc, a.opartno, a.areastyle, a.qty, a.finqty, a.unit, a.unitrate,
    a.oprice, a.salerate, a.osum, a.psum, a.remark, a.batno, a.sboxno, a.eboxno, a.boxtype, a.packtpno, a.boxnw, a.boxqty,
    a.sidcode2, a.area2, a.orefno, a.jhno, a.taxprice, a.shiptono, a.finished, h.dook, h.custno, c.custname, h.dodt,
    a.duedate as duedt, h.curcode, h.excrate, h.taxtype, h.taxrate
  from arepapprii a inner join arepapprih h on a.repapprino = h.repapprino
  left outer join abaproddocu b on a.partno = b.partno left outer join aaccust c on h.custno = c.custno
GO
-- the materials of an approval line, found by its batch number and part
create view arepappgetmat_v as
  select r.*, i.batno from arepapprires r
  inner join arepapprii i on r.oseqno = '{' + convert(varchar(38), i.seqno) + '}'
GO
create view arepappgetmat1_v as
  select r.*, i.batno from arepappribom r
  inner join arepapprii i on r.oseqno = '{' + convert(varchar(38), i.seqno) + '}'
GO
create view abaprodunit_v as
  select a.partno, a.unit, a.unitrate, u.unitdesc from abaprodunit a left outer join abaunit u on a.unit = u.unitno
GO
create view abaproddocu_v as
  select a.partno, a.partdesc, a.unit, u.unitdesc, a.sizes from abaproddocu a left outer join abaunit u on a.unit = u.unitno
GO
create view aotsendi_v as
  select a.*, b.partdesc from aotsendi a left outer join abaproddocu b on a.partno = b.partno
GO

-- ---- stored procedures ----
-- Rebuilds the requirement worklist from the material lines of the confirmed approvals whose
-- numbers and parts lie in the ranges given (an empty bound is open); each worklist line points
-- back at its approval line (oseqno) and takes the routing steps of its material line.
create procedure arepapprireq_sp @sto nvarchar(20), @sodno nvarchar(20), @eodno nvarchar(20), @spartno nvarchar(30),
  @epartno nvarchar(30), @userno nvarchar(20), @other nvarchar(50)
as
begin
  delete from arepapprireqi;
  insert into arepapprireqi (compid, partno, partdesc, ppartno, lev, reqqty, oprice, batno, curcode, exrate, unit, unitrate,
    shiptono, vendno, duedt, odno, oseqno, osortno, routetype, remark, createby, lasteditby, puprice, tuprice, dayqty,
    persum, fysum, devsum, othsum, ifapsset, sizes)
  select @sto, r.cpartno, r.partdesc, r.partno, r.lev, r.qty * i.qty, r.price, i.batno, r.curcode, r.exrate, r.unit, r.unitrate,
    r.shiptono, r.vendno, i.duedate, i.repapprino, '{' + convert(varchar(38), i.seqno) + '}', convert(varchar(10), i.sortno),
    r.routetype, r.remark, @userno, @userno, r.puprice,
    case when r.routetype = '' then 9 else 1 end, r.dayqty, r.persum, r.fysum, r.devsum, r.othsum, r.ifapsset, r.sizes
  from arepapprires r
  inner join arepapprii i on r.oseqno = '{' + convert(varchar(38), i.seqno) + '}'
  inner join arepapprih h on i.repapprino = h.repapprino
  where h.dook = 1 and i.zhuan = 0
    and (@sodno = '' or i.repapprino >= @sodno) and (@eodno = '' or i.repapprino <= @eodno)
    and (@spartno = '' or i.partno >= @spartno) and (@epartno = '' or i.partno <= @epartno);
  insert into arepapprireqiaps (oseqno, cpartno, partno, sortno, macno, psnum)
  select '{' + convert(varchar(38), q.seqno) + '}', a.cpartno, a.partno, a.sortno, a.macno, a.psnum
  from arepapprireqi q
  inner join arepapprires r on r.oseqno = q.oseqno and r.cpartno = q.partno and r.partno = q.ppartno
  inner join arepappriresaps a on a.oseqno = '{' + convert(varchar(38), r.seqno) + '}';
end
GO
-- Expands the bill of materials of a part into the approval line's materials.
create procedure ArepappriBom_sp @odno nvarchar(20), @oseqno nvarchar(38), @userno nvarchar(20), @opartno nvarchar(20)
as
begin
  delete from arepappribom where oseqno = @oseqno;
  insert into arepappribom (oseqno, repapprino, sortno, cpartno, partdesc, partno, qty, unit, routetype, lev, remark,
    createby, lasteditby, vendno, unitrate, sizes)
  select @oseqno, @odno, m.sortno, m.cpartno, d.partdesc, m.partno, m.qty, coalesce(m.unit, d.unit), m.routetype, 1, m.remark,
    @userno, @userno, m.vendno, 1, d.sizes
  from ababomi m left outer join abaproddocu d on m.cpartno = d.partno
  where m.partno = @opartno;
  update arepapprii set openbom = 1 where '{' + convert(varchar(38), seqno) + '}' = @oseqno;
end
GO
-- Numbers the boxes of the items of one box type, from the start number on, one box a piece: of a
-- sales order, or of a repair approval (the repair module's order).
create procedure aodorderBox_SP @odno nvarchar(20), @startno int, @boxtype nvarchar(20)
as
begin
  update aodorderi set sboxno = convert(varchar(20), @startno + coalesce((select sum(p.qty) from aodorderi p
      where p.odno = aodorderi.odno and p.boxtype = aodorderi.boxtype and p.sortno < aodorderi.sortno), 0)),
    eboxno = convert(varchar(20), @startno - 1 + qty + coalesce((select sum(p.qty) from aodorderi p
      where p.odno = aodorderi.odno and p.boxtype = aodorderi.boxtype and p.sortno < aodorderi.sortno), 0)),
    lasteditdt = getdate()
  where odno = @odno and boxtype = @boxtype;
  update arepapprii set sboxno = convert(varchar(20), @startno + coalesce((select sum(p.qty) from arepapprii p
      where p.repapprino = arepapprii.repapprino and p.boxtype = arepapprii.boxtype and p.sortno < arepapprii.sortno), 0)),
    eboxno = convert(varchar(20), @startno - 1 + qty + coalesce((select sum(p.qty) from arepapprii p
      where p.repapprino = arepapprii.repapprino and p.boxtype = arepapprii.boxtype and p.sortno < arepapprii.sortno), 0)),
    lasteditdt = getdate()
  where repapprino = @odno and boxtype = @boxtype;
end
GO
-- Writes the planned parts of the approval's material lines.
create procedure arepapprires2jhpartno_sp @style int, @sodno nvarchar(20), @eodno nvarchar(20), @spartno nvarchar(30),
  @epartno nvarchar(30), @userno nvarchar(20), @flag nvarchar(10)
as
begin
  insert into abxjhpartno (oseqno, odno, partno, cpartno, qty, unit, createby)
  select r.oseqno, r.repapprino, r.partno, r.cpartno, r.qty, r.unit, @userno
  from arepapprires r
  where r.repapprino >= @sodno and r.repapprino <= @eodno
    and (@spartno = '' or r.partno >= @spartno) and (@epartno = '' or r.partno <= @epartno);
end
GO

-- ---- the rows the screens need before anything is entered ----
-- shipments post receivable vouchers (inouttocp 1) to these accounts
insert into asycomppara1 (inouttocp, recvouacno, outtaxacno) values (1, '1122', '2221')
GO
-- batch numbers: the approval number and the line number (odbatnolike 3)
insert into asycomppara2 (odbatnolike, outqtyover, outpriceover, outqtyoversto) values (3, 0, 0, 0)
GO
-- the company's base currency
insert into aaccur (curcode, curdesc, excrate, isbase) values ('RMB', N'人民币', 1, 1)
GO
