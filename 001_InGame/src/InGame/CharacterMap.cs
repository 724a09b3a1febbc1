/*
 * Tracks which character holds each cell of a fixed 128×128 grid, with a quad character covering a
 * 2×2 block. `_map` stores a generation id per cell, and a cell counts as occupied only when that
 * id equals the current `_uid`. `Reset` frees every cell at once by bumping `_uid` instead of
 * clearing the arrays. `_characterMap` keeps the owner per cell and is meaningful only where the
 * cell is occupied.
 */
using UnityEngine;
using System.Linq;

namespace InGame
{
	public class CharacterMap
	{
		const int Size = 128;
		/// <summary>
		/// Current generation; cells written in an earlier generation no longer match it and read
		/// as free.
		/// </summary>
		int _uid = 0;
		int[,] _map = new int[Size, Size];
		CharacterBase[,] _characterMap = new CharacterBase[Size, Size];

		/// <summary>
		/// A quad covers the anchor cell plus the cells one row and one column beyond it, so the
		/// anchor's Row and Col must each be at most Size-2 (126) or the array access throws
		/// IndexOutOfRangeException.
		/// </summary>
		void SetMap(Loc loc, int value, bool isQuad)
		{
			if (isQuad)
			{
				_map[loc.Row, loc.Col] = value;
				_map[loc.Row + 1, loc.Col] = value;
				_map[loc.Row, loc.Col + 1] = value;
				_map[loc.Row + 1, loc.Col + 1] = value;
			}
			else
			{
				_map[loc.Row, loc.Col] = value;
			}
		}

		void SetCharacterMap(Loc loc, CharacterBase character, bool isQuad)
		{
			if (isQuad)
			{
				_characterMap[loc.Row, loc.Col] = character;
				_characterMap[loc.Row + 1, loc.Col] = character;
				_characterMap[loc.Row, loc.Col + 1] = character;
				_characterMap[loc.Row + 1, loc.Col + 1] = character;
			}
			else
			{
				_characterMap[loc.Row, loc.Col] = character;
			}
		}

		/// <summary>
		/// `_characterMap` is left untouched, so references to characters from earlier generations
		/// stay in the array.
		/// </summary>
		public void Reset()
		{
			_uid++;
		}

		/// <summary>
		/// CharacterBaseを取得する
		/// </summary>
		public CharacterBase GetCharacter(Loc loc)
		{
			// The assertion keeps stale owners left over from an earlier generation from being
			// returned.
			Assert.IsTrue(this.IsOccupied(loc));
			return _characterMap[loc.Row, loc.Col];
		}

		/// <summary>
		/// 占有状態かどうか
		/// </summary>
		public bool IsOccupied(Loc loc)
		{
			return _map[loc.Row, loc.Col] == _uid;
		}

		/// <summary>
		/// 4マスのいずれかが占有状態かどうか
		/// </summary>
		public bool IsOccupiedQuadAny(Loc loc)
		{
			return loc.Quad().Any(e => IsOccupied(e));
		}

		/// <summary>
		/// キャラクターが占有できるかどうか
		/// 4マスのうち他のキャラクターが占有しているマスがあるとfalseを返す
		/// </summary>
		public bool CanOccupyQuad(Loc loc, CharacterBase character)
		{
			Assert.IsTrue(character.IsQuad);
			// Cells already held by this same character pass the check, so a character overlapping
			// its own current block is not rejected.
			if (loc.Quad().Any(e => IsOccupied(e) && GetCharacter(e) != character)) return false;
			return true;
		}

		/// <summary>
		/// 4マスのキャラクターが指定のLocとcharacterに占有されているかどうか
		/// </summary>
		public bool IsOccupiedQuad(Loc loc, CharacterBase character)
		{
			Loc[] locs = loc.Quad();
			return locs.All(e => IsOccupied(e)) && locs.All(e => _characterMap[e.Row, e.Col] == character);
		}

		/// <summary>
		/// 占有状態にする
		/// </summary>
		public void Occupy(Loc loc, CharacterBase character)
		{
			Assert.IsFalse(IsOccupied(loc));
			if (character.IsQuad)
			{
				Assert.IsFalse(IsOccupiedQuadAny(loc));
			}
			SetMap(loc, _uid, character.IsQuad);
			SetCharacterMap(loc, character, character.IsQuad);
		}

		public void Move(Loc fm, Loc to, CharacterBase character)
		{
			Assert.IsTrue(IsOccupied(fm));
			Assert.IsTrue(_characterMap[fm.Row, fm.Col] == character);
			// Old cells are cleared before `Occupy`, so the source and destination may overlap.
			// For example, a quad moving one column right shares two cells with its old block, and
			// those cells would otherwise fail `Occupy`'s assertions.
			SetMap(fm, 0, character.IsQuad);
			SetCharacterMap(fm, null, character.IsQuad);
			Occupy(to, character);
		}
	}
}
