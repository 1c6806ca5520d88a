/*
 * Drives the repository engine against a live database. xUnit builds a new instance of the class
 * for every test, so each test gets a fresh process code from Store and its rows and pooled
 * processes stay apart from those of other tests. Each test stores versions with Store.Version,
 * calls the engine, and then reads back the status columns and the T_WF_SUBSCRIBER rows through
 * the helpers below.
 */
using System.Linq;
using VALRELIO.Workflow.Process;
using Xunit;

namespace VALRELIO.Workflow.ProcessRepositoryEngines.Tests
{
    /// <summary>
    /// The engine's jobs as a caller runs them, against the database of db/setup. One class, so the
    /// shared pool is never cleared under another test.
    /// </summary>
    public class EngineTests
    {
        private readonly IProcessRepositoryEngine _engine = ProcessRepositoryEngineFactory.CreateInstance();
        private readonly string _code = Store.NewCode();

        private string VersionStatus(int version)
        {
            // Scalar gives null when no row matches, so an unknown version reads as null instead
            // of failing.
            return Store.Scalar("SELECT F_STATUS FROM T_WF_PROCESS_VERSION WHERE F_PROCESS_CODE=:P0 AND F_PROCESS_VER=:P1", _code, version);
        }

        private string ProcessStatus()
        {
            return Store.Scalar("SELECT F_STATUS FROM T_WF_PROCESS WHERE F_PROCESS_CODE=:P0", _code);
        }

        private int StoredSubscribers()
        {
            return Store.Query("SELECT F_ID FROM T_WF_SUBSCRIBER WHERE F_PROCESS_CODE=:P0", _code).Rows.Count;
        }

        [Fact]
        public void DeployMarksDeployedStoresScriptedSubscribersAndReturnsAll()
        {
            Store.Version(_code, 1, "Developing");

            var subscribers = _engine.DeployProcess(_code, 1);

            // All three subscribers come back, the scriptless one included, although only two of
            // them are stored.
            Assert.Equal(3, subscribers.Count);
            Assert.All(subscribers, s => Assert.Equal(_code + "@1", s.ProcessCode + "@" + s.ProcessVersion));
            // The order follows the definition: one subscriber from apply, then two from approve.
            Assert.Equal(new[] { "apply", "approve", "approve" }, subscribers.Select(s => s.UnitCode));
            Assert.Equal("Deployed", VersionStatus(1));
            Assert.Equal("Deployed", ProcessStatus());
            var stored = Store.Query("SELECT F_EVENT_NAME, F_SCRIPT, F_CONDITION FROM T_WF_SUBSCRIBER WHERE F_PROCESS_CODE=:P0 ORDER BY F_EVENT_NAME", _code);
            // Only the scripted subscribers are stored; the event whose name holds a quote is
            // stored intact because it reaches SQL as a parameter value.
            Assert.Equal(new[] { _code + "'s end", _code + ".submitted" }, stored.Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()));
            Assert.Equal("notify()", stored.Rows[1][1]);
            // The parser turns &gt; in the definition into ">", so the stored condition is "days >
            // 0".
            Assert.Equal("days > 0", stored.Rows[1][2]);
        }

        [Fact]
        public void DeployResolvesVersionZeroToHighestAndRefusesADeployedVersion()
        {
            Store.Version(_code, 1, "Developing");
            Store.Version(_code, 2, "Developing");

            // Version 0 resolves to the highest stored version, 2, and version 1 stays Developing.
            Assert.All(_engine.DeployProcess(_code, 0), s => Assert.Equal(2, s.ProcessVersion));
            Assert.Equal("Developing", VersionStatus(1));

            // Deploying a version that is already deployed throws the state error and adds no rows
            // to the two from the first deploy.
            var e = Assert.Throws<VALRELIOProcessRepositoryEngineException>(() => _engine.DeployProcess(_code, 2));
            Assert.Contains(ProcessRepositoryEngineErrorCode.UPDATE_PROCESS_STATE_FAILED, e.Message);
            Assert.Equal(2, StoredSubscribers());
        }

        [Fact]
        public void DeployRefusesAnInvalidDefinitionAndWritesNothing()
        {
            // An empty Name fails validation.
            Store.Version(_code, 1, "Developing", Store.Define(_code, name: ""));

            var e = Assert.Throws<VALRELIOProcessRepositoryEngineException>(() => _engine.DeployProcess(_code, 1));

            // The message carries the validator's own text, and the refusal writes nothing: both
            // statuses stay Developing and no subscriber rows appear.
            Assert.Contains(ProcessRepositoryEngineErrorCode.ERROR_IN_PROCESS, e.Message);
            Assert.Contains("no name", e.Message);
            Assert.Equal("Developing", VersionStatus(1));
            Assert.Equal("Developing", ProcessStatus());
            Assert.Equal(0, StoredSubscribers());
        }

        [Fact]
        public void UnDeployDisablesTheDeployedVersionDropsItsSubscribersAndPoolEntry()
        {
            Store.Version(_code, 1, "Developing");
            _engine.DeployProcess(_code, 1);
            Store.Version(_code, 2, "Developing");
            // This puts version 1 in the pool before the undeploy.
            Process.Process pooled = _engine.GetProcess(_code, 1);

            // Version 2 was never deployed, yet after undeploying with 0 both version rows and the
            // process row end up Disabled.
            _engine.UnDeployProcess(_code, 0);

            Assert.Equal("Disabled", VersionStatus(1));
            Assert.Equal("Disabled", VersionStatus(2));
            Assert.Equal("Disabled", ProcessStatus());
            Assert.Equal(0, StoredSubscribers());
            Process.Process reloaded = _engine.GetProcess(_code, 1);
            // Undeploying drops the pooled entry, so the next GetProcess loads a new object that
            // carries the new status.
            Assert.NotSame(pooled, reloaded);
            Assert.Equal("Disabled", reloaded.Status);
        }

        [Fact]
        public void UnDeployWithNothingDeployedChangesNothing()
        {
            Store.Version(_code, 1, "Developing");

            // With nothing deployed, undeploying with 0 changes nothing and does not throw.
            _engine.UnDeployProcess(_code, 0);

            Assert.Equal("Developing", VersionStatus(1));
            Assert.Equal("Developing", ProcessStatus());
        }

        [Fact]
        public void GetProcessResolvesVersionZeroByStatusAndServesThePool()
        {
            Store.Version(_code, 1, "Deployed");
            Store.Version(_code, 2, "Developing");

            // The status argument limits version 0 to versions in that status, so 1 is chosen
            // although 2 is higher.
            Process.Process byStatus = _engine.GetProcess(_code, 0, "Deployed");
            Assert.Equal(1, byStatus.Version);
            Assert.Equal("Leave", byStatus.Name);
            // The process loaded for version 0 is pooled under its resolved version 1.
            Assert.Same(byStatus, _engine.GetProcess(_code, 1));
            // Without a status, 0 picks the highest version, 2.
            Assert.Equal(2, _engine.GetProcess(_code, 0).Version);

            // When no version has the asked status, the engine throws the state error code.
            var e = Assert.Throws<VALRELIOProcessRepositoryEngineException>(() => _engine.GetProcess(_code, 0, "Testing"));
            Assert.Contains(ProcessRepositoryEngineErrorCode.UPDATE_PROCESS_STATE_FAILED, e.Message);
        }

        [Fact]
        public void GetDeployedProcessReturnsTheHighestDeployedVersion()
        {
            Store.Version(_code, 1, "Developing");
            _engine.DeployProcess(_code, 1);
            Store.Version(_code, 2, "Developing");

            // Version 0 resolves to the highest deployed version, 1, and passes over the higher
            // Developing version 2; the module fields come from the process row that Store.Version
            // wrote.
            Process.Process process = _engine.GetDeployedProcess(_code, 0);

            Assert.Equal(_code, process.Code);
            Assert.Equal(1, process.Version);
            Assert.Equal("Deployed", process.Status);
            Assert.Equal("hr.leave", process.ModuleFCode);
            Assert.Equal("Leave module", process.ModuleFName);
            Assert.Equal(2, process.Units.Count);
        }

        [Fact]
        public void LoadProcessReadsTheDatabaseEachTime()
        {
            Store.Version(_code, 1, "Developing");
            var engine = (ProcessRepositoryEngine)_engine;
            // LoadProcess bypasses the pool, so the second call sees the rename made between the
            // two calls.
            Process.Process first = engine.LoadProcess(_code, 0);

            Store.Execute("UPDATE T_WF_PROCESS SET F_MODULE_FNAME='Renamed' WHERE F_PROCESS_CODE=:P0", _code);
            Process.Process second = engine.LoadProcess(_code, 1);

            Assert.Equal("Leave module", first.ModuleFName);
            Assert.Equal("Renamed", second.ModuleFName);
            Assert.Equal("Developing", second.Status);
            // Passing true also returns the scriptless subscriber, with all three unit codes
            // filled in.
            Assert.Equal(new[] { "apply", "approve", "approve" }, WorkflowSubscriber.GetProcessSubscribers(second, true).Select(s => s.UnitCode));
        }

        [Fact]
        public void GetSubscribersListsThoseOfAnEventWithTheirOrg()
        {
            Store.Version(_code, 1, "Developing");
            // This organisation row for version 1 comes back as the Org of the event's subscriber.
            Store.Execute("INSERT INTO T_WF_PROCESS_ORG(F_PROCESS_CODE, F_PROCESS_VERSION, F_ORG_FID) VALUES(:P0, 1, 'hr')", _code);
            _engine.DeployProcess(_code, 1);

            WorkflowSubscriber subscriber = Assert.Single(_engine.GetSubscribers(_code + ".submitted"));
            Assert.Equal("hr", subscriber.Org);
            Assert.Equal(_code, subscriber.ProcessCode);
            Assert.Equal(1, subscriber.ProcessVersion);
            Assert.Equal("apply", subscriber.UnitCode);
            Assert.Equal("start", subscriber.Trigger);
            Assert.Equal("close()", Assert.Single(_engine.GetSubscribers(_code + "'s end")).Script);
            // The scriptless subscriber is not stored, so its event has no subscribers.
            Assert.Empty(_engine.GetSubscribers(_code + ".rejected"));
        }

        [Fact]
        public void ReleaseProcessKeepsItInThePool()
        {
            Store.Version(_code, 1, "Developing");
            Process.Process process = _engine.GetProcess(_code, 1);

            // Releasing a process does not remove it from the pool; the same object comes back
            // afterwards.
            _engine.ReleaseProcess(process);

            Assert.Same(process, _engine.GetProcess(_code, 1));
        }

        [Fact]
        public void ClearPoolMakesGetProcessReadTheDatabaseAgain()
        {
            Store.Version(_code, 1, "Developing");
            Process.Process pooled = _engine.GetProcess(_code, 1);
            Store.Execute("UPDATE T_WF_PROCESS SET F_MODULE_FNAME='Renamed' WHERE F_PROCESS_CODE=:P0", _code);
            // The pool keeps serving the object loaded before the rename.
            Assert.Same(pooled, _engine.GetProcess(_code, 1));

            _engine.ClearPool();

            Assert.Equal("Renamed", _engine.GetProcess(_code, 1).ModuleFName);
        }
    }
}
