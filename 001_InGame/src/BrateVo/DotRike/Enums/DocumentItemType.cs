/*
 * Kinds of item in a document: header, illustration or text.
 */
namespace BrateVo.DotRike
{
    public enum DocumentItemType
    {
        Header = 0,
        Illust = 1,
        Text = 2,
    }
}
