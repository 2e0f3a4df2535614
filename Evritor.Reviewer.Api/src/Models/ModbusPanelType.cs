
namespace Evritor.Reviewer.Api.Models
{
    /// <summary>
    /// Numeric values are set explicitly, so stored or sent numbers stay fixed when members are
    /// reordered.
    /// </summary>
    public enum ModbusPanelType
    {
        /// <summary>
        /// A linear panel.
        /// </summary>
        Linear = 0,
        /// <summary>
        /// A circular panel.
        /// </summary>
        Circular = 1,
        /// <summary>
        /// A bar panel.
        /// </summary>
        Bar = 2,
        /// <summary>
        /// A numeric panel.
        /// </summary>
        Numeric = 3,
    }
}
