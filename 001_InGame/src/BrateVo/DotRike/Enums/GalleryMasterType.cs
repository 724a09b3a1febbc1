/*
 * Gallery entry kinds; the achievement converter maps only Enemy specially.
 */
namespace BrateVo.DotRike
{
    public enum GalleryMasterType
    {
        Enemy = 0,
        Equipment = 1,
        Item = 2,
    }
}
