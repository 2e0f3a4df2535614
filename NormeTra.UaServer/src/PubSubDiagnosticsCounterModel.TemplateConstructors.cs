/*
 * Builds a diagnostics counter empty or as a copy of a template, carrying over Active,
 * Classification, DiagnosticsLevel and any TimeFirstChange; the counter value itself is left to
 * the base constructor.
 */
namespace NormeTra.UaServer
{
    #region Using Directives

    using System.Security.Cryptography.X509Certificates;

    using NormeTra.UaBase;

    #endregion // Using Directives

    public partial class PubSubDiagnosticsCounterModel
    {
        public PubSubDiagnosticsCounterModel()
            : this(null, null)
        {
        }

        public PubSubDiagnosticsCounterModel(PubSubDiagnosticsCounterModel template, DummyArgument dummy = null) : base(template, dummy)
        {
            if (template == null) return;
            Active = template.Active;
            Classification = template.Classification;

            DiagnosticsLevel = template.DiagnosticsLevel;

            // Only a recorded time is copied; a template without one leaves the new counter's time
            // null.
            if (template.TimeFirstChange != null)
            {
                TimeFirstChange = template.TimeFirstChange;
            }
        }
    }
}
