-- Process P for the agent's tests: version 1 (Start -> Stop), version 2, the latest active
-- (Start -> queue Check -> inbox Approval (bob) -> decision Decide: Approve -> Stop, Reject -> Check; timer Wait (1 hour) -> Stop), version 3 inactive.
INSERT INTO ATServer (HostName, Status) VALUES ('localhost', 'Stopped'), ('otherhost', 'Running');
INSERT INTO ATUser (UserName, ObjectId) VALUES ('bob', NEWID());
INSERT INTO ATEventType (Id, Description, ShortName) VALUES (0,'Start','Start'),(1,'Stop','Stop'),(2,'Queue','Queue'),(3,'User','User'),(8,'Decision','Decision'),(11,'Timer','Timer');
INSERT INTO ATAssigmentType (Id, Name) VALUES (3, 'Assigned Name');
INSERT INTO ATTemplateType (Id, Name) VALUES (1, 'Doc');
INSERT INTO ATDocumentCabinet (CabinetID, CabinetName, CabinetDescription) VALUES (1, 'Cab', 'Cab');
INSERT INTO ATProcessGroup (ProcessGroupID, ProcessGroup) VALUES (1, 'G');
INSERT INTO ATProcessDefinition (ProcessID, ProcessName, ProcessVersion, Status, ProcessType, ProcessGroupID, ObjectId) VALUES
 (1,'P',1,1,0,1,NEWID()),(2,'P',2,1,0,1,NEWID()),(3,'P',3,0,0,1,NEWID());
INSERT INTO ATEventDefinition (EventID, ProcessID, EventName, EventTypeID, Server, ProcessAtServer, NextEventID, Action) VALUES
 (1,1,'Start',0,'localhost',1,2,''),(2,1,'Stop',1,'localhost',1,NULL,''),(3,3,'Start',0,'localhost',1,NULL,''),
 (10,2,'Start',0,'localhost',1,11,''),
 (11,2,'Check',2,'localhost',1,12,''),
 (12,2,'Approval',3,'localhost',1,13,''),
 (13,2,'Decide',8,'localhost',1,15,'Approve'),
 (14,2,'Decide',8,'localhost',1,11,'Reject'),
 (15,2,'Stop',1,'localhost',1,NULL,''),
 (16,2,'Wait',11,'localhost',1,15,'');
INSERT INTO ATTimer (EventID, ProcessID, TimeValue, ValueType) VALUES (16, 2, 1, 'Hours');
INSERT INTO ATQueue (Id, Queue, EventId, ProcessId, SortType, Type, ObjectId, Signable) VALUES
 (1,'Check',11,2,0,0,NEWID(),0),(2,'Approval',12,2,0,0,NEWID(),0);
INSERT INTO ATInboxEvent (EventID, AssignmentTypeId, InboxAssignment, InboxId) VALUES (12, 3, 'bob', 2);
INSERT INTO ATTrackingDefinition (ProcessId, EventId, EventName, Enable, EnableExternal, Message) VALUES
 (2,10,'Start','1',0,'{{workitemid}} started'),
 (2,11,'Check','1',0,'{{workitemid}} at {{eventname}} v{{processversion}}'),
 (2,15,'Stop','1',0,'{{workitemid}} done: {{lastaction}}'),
 (2,16,'Wait','1',0,'{{workitemid}} waits');
INSERT INTO ATWorkItem (WorkItemId, WorkItemName, Created, Priority, ProcessID) VALUES (1, 'WI-1', GETDATE(), 50, 1);
