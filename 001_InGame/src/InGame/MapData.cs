/*
 * Holds a generated floor as a character grid indexed [row, col], together with its rooms and
 * stairs location, and can print the grid back as text.
 */
using System.Linq;
using System.Text;

namespace InGame {
  public class MapData {
    public char[,] Data { get; private set; }
    public int Rows { get { return Data.GetLength(0); } }
    public int Cols { get { return Data.GetLength(1); } }
    public Room[] Rooms { get; private set; }

    /// <summary>マップ上の > が表示されている座標 -1 は見つからない場合。</summary>
    public Loc StairsLoc { get; private set; }

    public char this[int row, int col] { get { return Data[row, col]; } }

    public MapData(char[,] mapData, Room[] rooms, Loc stairsLoc) {
      this.Data = mapData;
      this.Rooms = rooms;
      this.StairsLoc = stairsLoc;
    }

    /// <summary>
    /// Writes one line per row with the characters in column order, so the output reproduces the
    /// grid as laid out.
    /// </summary>
    public override string ToString() {
      var sb = new StringBuilder();
      for (var i = 0; i < Rows; i++) {
        for (var k = 0; k < Cols; k++) {
          sb.Append(Data[i, k]);
        }
        sb.AppendLine();
      }
      return sb.ToString();
    }
  }
}
