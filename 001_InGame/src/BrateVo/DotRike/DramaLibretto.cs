using System.Collections.Generic;
using System.Linq;
using BrateVo.Drama;

namespace BrateVo.DotRike
{
    /// <summary>
    /// The script of a drama as the masters keep it, for one character or (CharacterMasterId null) for any.
    /// </summary>
    public class DramaLibretto
    {
        public int? CharacterMasterId { get; private set; }

        public IEnumerable<DramaLibrettoLine> Lines { get; private set; }

        /// <summary>
        /// The drama as a view of the given size plays it: one page a line.
        /// </summary>
        public BrateVo.Drama.Drama ToGeneralDrama(string title, int width, int height, GameSettingMasterDrama setting)
        {
            var pages = (Lines ?? Enumerable.Empty<DramaLibrettoLine>())
                .Select(e => new DramaPage(e.Actor, e.Face, e.Text))
                .ToArray();
            return new BrateVo.Drama.Drama(title, width, height, pages);
        }
    }

    /// <summary>
    /// One line of a libretto: the speaking actor, the face he shows and what he says.
    /// </summary>
    public class DramaLibrettoLine
    {
        public string Actor { get; private set; }
        public string Face { get; private set; }
        public string Text { get; private set; }
    }
}
