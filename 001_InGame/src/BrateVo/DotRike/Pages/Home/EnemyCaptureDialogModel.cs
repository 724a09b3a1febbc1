/*
 * Holds the taming flag and the enemy as read-only values that are set once through the
 * constructor.
 */
using GeneratedCommon.Data;
using InGame;

namespace BrateVo.DotRike.Pages.Home
{
    public class EnemyCaptureDialogModel : BindableBase
    {
        public bool IsTamed { get; private set; }

        public Enemy Enemy { get; private set; }

        public EnemyCaptureDialogModel(bool isTamed, Enemy enemy)
        {
            this.IsTamed = isTamed;
            this.Enemy = enemy;
        }
    }
}
