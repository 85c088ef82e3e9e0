/*
 * Acts as a Revit failures preprocessor that deletes each warning-severity message it is given and
 * keeps a running count of them. Errors are left in place, and processing always continues.
 */
using Autodesk.Revit.DB;

namespace TelbeMex.Revit.Altyapi
{
    /// <summary>
    /// Uyarı düzeyindeki hata mesajlarını siler ve silinenleri sayar.
    /// </summary>
    public sealed class UyariYutucu : IFailuresPreprocessor
    {
        /// <summary>
        /// This count accumulates across every PreprocessFailures call on the same instance and is
        /// never reset.
        /// </summary>
        public int FailureCount { get; private set; }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor fa)
        {
            foreach (FailureMessageAccessor m in fa.GetFailureMessages())
            {
                if (m.GetSeverity() == FailureSeverity.Warning)
                {
                    fa.DeleteWarning(m);
                    FailureCount++;
                }
            }
            return FailureProcessingResult.Continue;
        }
    }
}
