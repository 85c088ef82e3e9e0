using Autodesk.Revit.DB;
using TelbeMex.Revit.Altyapi;

namespace WallDimensioning
{
    /// <summary>Bir işlem grubu içinde, uyarıları yutucuya yönlendiren tek bir işlem açar.</summary>
    public sealed partial class TransactionScope : System.IDisposable
    {
        private readonly TransactionGroup _group;
        private readonly Transaction _tr;
        private readonly UyariYutucu _fixed;
        private bool _committed;

        public int WarningCount => _fixed.FailureCount;

        public TransactionScope(Document doc, string ad, IFailuresPreprocessor yutucu = null)
        {
            // The group is started before the inner transaction so Assimilate can later merge the
            // work into one undo step named after the group.
            _group = new TransactionGroup(doc, ad);
            _group.Start();

            _fixed = new UyariYutucu();
            _tr = new Transaction(doc, ad);
            _tr.Start();
            FailureHandlingOptions o = _tr.GetFailureHandlingOptions();
            // A caller-supplied preprocessor replaces the internal one, and WarningCount then
            // stays zero because the internal counter never runs.
            o.SetFailuresPreprocessor(yutucu ?? _fixed);
            o.SetClearAfterRollback(true);
            o.SetForcedModalHandling(false);
            _tr.SetFailureHandlingOptions(o);
        }

        public void CommitTransactions()
        {
            // The order matters: the transaction must be committed before the group can be
            // assimilated.
            _tr.Commit();
            _group.Assimilate();
            _committed = true;
        }

        public void Dispose()
        {
            // Unless CommitTransactions ran, whatever is still open is rolled back: the
            // transaction first, then the group.
            if (!_committed)
            {
                if (_tr.GetStatus() == TransactionStatus.Started)
                    _tr.RollBack();
                if (_group.GetStatus() == TransactionStatus.Started)
                    _group.RollBack();
            }
            _tr.Dispose();
            _group.Dispose();
        }
    }
}
