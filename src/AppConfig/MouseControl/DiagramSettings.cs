/*
 * Pairs a UserAreaManager with a TargetApplication; the constructor replaces the instances made by
 * the field initializers with the arguments.
 */
using calrivex.PADAreaManage;

namespace calrivex.MouseControl
{
    public class DiagramSettings
    {
        private UserAreaManager _dUserAreaManager = new UserAreaManager();

        public UserAreaManager DUserAreaManager
        {
            get { return _dUserAreaManager; }
        }

        private AppConfig.TargetApplication _dTarget = new AppConfig.TargetApplication();

        public AppConfig.TargetApplication DTarget
        {
            get { return _dTarget; }
        }

        /// <summary>
        /// Arguments are stored as given, with no null check.
        /// </summary>
        public DiagramSettings(UserAreaManager dUserAreaManager, AppConfig.TargetApplication dTarget)
        {
            _dUserAreaManager = dUserAreaManager;
            _dTarget = dTarget;
        }
    }
}
