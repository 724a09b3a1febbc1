/*
 * An immutable list entry: a numeric Id, display Text and an arbitrary payload object, fixed at
 * construction.
 */
namespace BrateVo.DotRike.Development
{
    public class DebugContentModel
    {
        public int Id { get; private set; }
        public string Text { get; private set; }
        public object Obj { get; private set; }

        public DebugContentModel(int id, string text, object obj)
        {
            Id = id;
            Text = text;
            Obj = obj;
        }
    }
}
