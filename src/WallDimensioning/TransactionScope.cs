/*
 * Wraps one Revit transaction inside a transaction group, so work done before CommitTransactions
 * lands as a single undoable change or is rolled back on Dispose. The constructor starts the
 * group, then the transaction. It routes failures to the caller's preprocessor or, if none is
 * given, to an internal UyariYutucu that deletes and counts warnings.
 */
using Autodesk.Revit.DB;
using TelbeMex.Revit.Altyapi;

namespace WallDimensioning
{
    /// <summary>Bir işlem grubu içinde, uyarıları yutucuya yönlendiren tek bir işlem açar.</summary>
    public sealed partial class TransactionScope : System.IDisposable
    {
        private readonly TransactionGroup _group;
        private readonly Transaction _tr;
        private readonly UyariYutucu _uyariYutucu;
        private bool _committed;

        /// <summary>
        /// This counts only when no preprocessor was passed to the constructor; otherwise the
        /// internal UyariYutucu is never attached and this stays 0.
        /// </summary>
        public int WarningCount => _uyariYutucu.FailureCount;

        public TransactionScope(Document doc, string ad, IFailuresPreprocessor yutucu = null)
        {
            _group = new TransactionGroup(doc, ad);
            _group.Start();

            _uyariYutucu = new UyariYutucu();
            _tr = new Transaction(doc, ad);
            _tr.Start();
            FailureHandlingOptions secenekler = _tr.GetFailureHandlingOptions();
            secenekler.SetFailuresPreprocessor(yutucu ?? _uyariYutucu);
            secenekler.SetClearAfterRollback(true);
            secenekler.SetForcedModalHandling(false);
            _tr.SetFailureHandlingOptions(secenekler);
        }

        public void CommitTransactions()
        {
            // The transaction must be committed before the group is assimilated, which merges the
            // group's work into one undo entry.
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
