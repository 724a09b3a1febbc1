/*
 * Switches the stairs cell between its stairs object and a floor object according to the map's
 * stairs visibility state. On the bottom floor it also shows or hides a field crystal created at
 * the stairs location. The state starts as IsShowing, so setting that value first does nothing;
 * the constructor hides only the floor object.
 */
using System;
using UnityEngine;

namespace InGame
{
	public class StairsView : IDisposable
	{
		private MapModel.StairsVisibleState _state;

		// こっちはFiledクリスタル
		private FieldStairs _fieldStairsCrystal;

		private GameObject _stairsObject;
		private GameObject _floorObject;

		// Constructor
		public StairsView(Loc stairsLoc, bool isBottomFloor, GameObject stairsObject, GameObject floorObject)
		{
			_stairsObject = stairsObject;
			_floorObject = floorObject;
			_floorObject.SetActive(false);

			if (isBottomFloor)
			{
				_fieldStairsCrystal = FieldStairsFactory.Create(stairsLoc);
			}

			_state = MapModel.StairsVisibleState.IsShowing;
		}

		/// <summary>
		/// Only the crystal is disposed here; the two GameObjects are destroyed by MapView.Dispose.
		/// </summary>
		public void Dispose()
		{
			if (_fieldStairsCrystal != null)
			{
				_fieldStairsCrystal.Dispose();
			}
		}

		/// <summary>
		/// A repeated value returns early. IsCrystalHidden keeps the stairs shown but hides the
		/// crystal.
		/// </summary>
		public void SetVisibleState(MapModel.StairsVisibleState value)
		{
			if (_state == value)
				return;
			
			_state = value;
			switch (value)
			{
			case MapModel.StairsVisibleState.IsShowing:
				Show(true);
				break;
			case MapModel.StairsVisibleState.IsHidden:
				Hide();
				break;
			case MapModel.StairsVisibleState.IsCrystalHidden:
				Show(false);
				break;
			}
		}

		private void Show(bool crystalVisible)
		{
			_stairsObject.SetActive(true);
			_floorObject.SetActive(false);
			if (_fieldStairsCrystal != null)
			{
				_fieldStairsCrystal.Visible = crystalVisible;
			}
		}

		private void Hide()
		{
			_stairsObject.SetActive(false);
			_floorObject.SetActive(true);
			if (_fieldStairsCrystal != null)
			{
				_fieldStairsCrystal.Visible = false;
			}
		}
	}
}
