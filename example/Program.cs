// Runs the repository engine's jobs on a definition file: dotnet run --project example -- <definition.xml> [org]
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using VALRELIO.Runtime.DataService;
using VALRELIO.Workflow.Process;
using VALRELIO.Workflow.ProcessRepositoryEngines;

// With no definition path the program exits with code 2 before touching the database; a refused
// deploy exits with 1 and a full run with 0.
if (args.Length < 1)
{
    Console.Error.WriteLine("usage: <definition.xml> [org]");
    return 2;
}
string define = File.ReadAllText(args[0]);
XmlDocument doc = new XmlDocument();
doc.LoadXml(define);
// Only the root's Code attribute is read here, so the process code comes from the definition
// itself; the whole file text is stored unchanged as F_DEFINE.
string code = doc.DocumentElement.GetAttribute("Code");

// The designer's part: store the definition as the next version, Developing.
DataParameter P(string name, object value) => new DataParameter() { ParameterName = ":" + name, Value = value };
// Every statement below names its values as :NAME, which matches the ":" prefix the P helper puts
// on each parameter name.
GSqlDataAccess db = GSqlDataAccessFactory.GetDataAccess("valrelio_workflow");
db.OpenDatabase();
db.BeginTrans();
// The next version is one above the highest stored for this code: with versions 1 and 2 stored
// this gives 3, and for a new code MAX over no rows is NULL, which COALESCE turns into 0, giving
// 1.
DataSet set = db.SelectDataSet("SELECT COALESCE(MAX(F_PROCESS_VER), 0) + 1 FROM T_WF_PROCESS_VERSION WHERE F_PROCESS_CODE=:CODE", new[] { P("CODE", code) });
int version = Convert.ToInt32(set.Tables[0].Rows[0][0]);
// INSERT IGNORE leaves an existing process row and its status as they are; only a new code gets a
// row marked Developing.
db.ExecuteNonQuery("INSERT IGNORE INTO T_WF_PROCESS(F_PROCESS_CODE, F_STATUS) VALUES(:CODE, :STATUS)", new[] { P("CODE", code), P("STATUS", "Developing") });
db.ExecuteNonQuery("INSERT INTO T_WF_PROCESS_VERSION(F_PROCESS_CODE, F_PROCESS_VER, F_STATUS, F_DEFINE) VALUES(:CODE, :VER, :STATUS, :DEFINE)",
    new[] { P("CODE", code), P("VER", version), P("STATUS", "Developing"), P("DEFINE", define) });
// The optional second argument ties this version to an organisation; the engine tests show such a
// row coming back as the Org of each subscriber of the process.
if (args.Length > 1)
    db.ExecuteNonQuery("INSERT INTO T_WF_PROCESS_ORG(F_PROCESS_CODE, F_PROCESS_VERSION, F_ORG_FID) VALUES(:CODE, :VER, :ORG)", new[] { P("CODE", code), P("VER", version), P("ORG", args[1]) });
// The version lookup and all of the inserts are committed together in one transaction.
db.Commit();
db.CloseDatabase();
Console.WriteLine($"stored {code} version {version} as Developing");

IProcessRepositoryEngine engine = ProcessRepositoryEngineFactory.CreateInstance();
List<WorkflowSubscriber> deployed;
try
{
    // Version 0 lets the engine pick the version; the engine tests show it takes the highest
    // stored one, which is the version just stored.
    deployed = engine.DeployProcess(code, 0);
}
catch (VALRELIOProcessRepositoryEngineException e)
{
    Console.Error.WriteLine("deploy refused: " + e.Message);
    return 1;
}
foreach (WorkflowSubscriber s in deployed)
    Console.WriteLine($"deployed subscriber: event {s.Event}, unit {s.UnitCode}, trigger {s.Trigger}, script {(string.IsNullOrEmpty(s.Script) ? "no" : "yes")}");

// Distinct makes an event that several units listen on get queried only once.
string[] events = deployed.Select(s => s.Event).Distinct().ToArray();
foreach (string name in events)
    foreach (WorkflowSubscriber s in engine.GetSubscribers(name))
        Console.WriteLine($"subscriber of {name}: {s.ProcessCode}@{s.ProcessVersion}, unit {s.UnitCode}, org {s.Org}");

Process process = engine.GetDeployedProcess(code, 0);
Console.WriteLine($"deployed process: {process.Code} version {process.Version}, {process.Name}, {process.Status}, module {process.ModuleFCode} {process.ModuleFName}");
engine.ReleaseProcess(process);

// Undeploying disables the deployed version and deletes its stored subscribers, so the count
// printed below is read back after those deletions.
engine.UnDeployProcess(code, 0);
Console.WriteLine($"undeployed; subscribers left: {events.Sum(name => engine.GetSubscribers(name).Count)}");
// Empties the engine's pool, so a later GetProcess reads the database again.
engine.ClearPool();
return 0;
