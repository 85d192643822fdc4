using System;

namespace GarsaTec.Models
{
    /// <summary>
    /// Enum class to define maintab
    /// </summary>
    public enum MainTabs
    {
        /// <summary>
        /// ShowTab handles exactly these four values. A new tab needs cases in
        /// ActivateContentControl and SetDefaultState.
        /// </summary>
        Dashboard = 0,
        LevelUp,
        Resources,
        MoreFreeTools
    }
}
