-- Process E (1) for the events' tests: one event of each kind, each going on to Stop (9); process Other (2) with its Start and Stop.
-- Mail connection 1 is the local SMTP server (.ci/smtp-server); work item 1 WI-1 with folder fields Amount (number) and Note (string).
INSERT INTO ATServer (HostName, Status) VALUES ('localhost', 'Running');
INSERT INTO ATEventType (Id, Description, ShortName) VALUES (0,'Start','Start'),(1,'Stop','Stop'),(2,'Queue','Queue'),(6,'Mail','Mail'),
 (10,'Code','Code'),(11,'Timer','Timer'),(13,'Set Data','SetData'),(14,'Rule','Rule'),(15,'Export','Export');
INSERT INTO ATTemplateType (Id, Name) VALUES (1, 'Doc');
INSERT INTO ATDocumentCabinet (CabinetID, CabinetName, CabinetDescription) VALUES (1, 'Cab', 'Cab');
INSERT INTO ATDocumenctReviewStatus (Id, Name) VALUES (1, 'New');
INSERT INTO ATProcessGroup (ProcessGroupID, ProcessGroup) VALUES (1, 'G');
INSERT INTO ATProcessDefinition (ProcessID, ProcessName, ProcessVersion, Status, ProcessType, ProcessGroupID, ObjectId) VALUES
 (1,'E',1,1,0,1,NEWID()),(2,'Other',1,1,0,1,NEWID());
INSERT INTO ATEventDefinition (EventID, ProcessID, EventName, EventTypeID, Server, ProcessAtServer, NextEventID, Action) VALUES
 (1,1,'Mail',6,'localhost',1,9,''),
 (2,1,'Code',10,'localhost',1,9,''),
 (3,1,'Wait',11,'localhost',1,9,''),
 (4,1,'SetIt',13,'localhost',1,5,''),
 (5,1,'Check',14,'localhost',1,8,'True'),
 (6,1,'Check',14,'localhost',1,9,'False'),
 (7,1,'Export',15,'localhost',1,9,''),
 (8,1,'Q1',2,'localhost',1,9,''),
 (9,1,'Stop',1,'localhost',1,NULL,''),
 (10,2,'Start',0,'localhost',1,11,''),
 (11,2,'Stop',1,'localhost',1,NULL,'');
INSERT INTO ATQueue (Id, Queue, EventId, ProcessId, SortType, Type, ObjectId, Signable) VALUES (1, 'Q1', 8, 1, 0, 0, NEWID(), 0);
INSERT INTO ATConnectionType (Id, Name) VALUES (1, 'SMTP'), (2, 'Database');
INSERT INTO ATConnection (Id, Name, Type, ConnectionString, UserName, Password) VALUES (1, 'Mail', 1, '127.0.0.1:2525', 'agent', 'secret');
INSERT INTO ATFieldDefinition (FieldID, ProcessID, [Index], FieldName, DataType, Locked) VALUES (1, 1, 1, 'Amount', 1, 0), (2, 1, 2, 'Note', 5, 0);
INSERT INTO ATSetData (EventID, ProcessID, EventName, ToType, Variable, FromType, Value) VALUES (4, 1, 'SetIt', 'FolderField', 'Amount', 'TextEntry', '150');
INSERT INTO ATRule (EventID, ProcessID, EventName, Type1, Value1, Compare, Type2, Value2) VALUES (5, 1, 'Check', 'FolderField', 'Amount', '>', 'TextEntry', '100');
INSERT INTO ATTimer (EventID, ProcessID, TimeValue, ValueType) VALUES (3, 1, 1, 'Minutes');
INSERT INTO ATTriggerHook (Id, Name) VALUES (1, 'On Arrival'), (2, 'On Error'), (6, 'On Expire Work Item');
INSERT INTO ATTriggerAction (Id, Name) VALUES (1, 'Send Email'), (2, 'Send To Event'), (3, 'Send To Process'), (4, 'Run SQL');
INSERT INTO ATExternalTrackingSourceType (Id, Name) VALUES (1, 'System'), (2, 'Folder Field'), (3, 'Text');
INSERT INTO ATWorkItem (WorkItemId, WorkItemName, Created, Priority, ProcessID) VALUES (1, 'WI-1', GETDATE(), 50, 1);
