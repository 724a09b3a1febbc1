/*
 * Draws a direction guide around a character on the map: an arrow on the side of the chosen
 * direction and a row of marks on the cells ahead, stopping at the first wall. The arrow and mark
 * objects are created on the first Show and afterwards only moved and toggled; Hide deactivates
 * them without destroying them. Eight fixed directions pair each Dir with an offset of half a map
 * chip, and the arrows are built in that same order, so arrow i belongs to direction i.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BrateVo.DotRike;
using WelneLio;
using Library_SpriteStudio.Utility;
using GeneratedCommon;

namespace InGame
{
    public class DirectionGuideView
    {
        private struct Direction
        {
            public Dir dir;
            public Vector3 offset;
        }
        private List<Direction> _directions;
        private List<GameObject> _arrows;
        private List<GameObject> _marks;

        public DirectionGuideView()
        {
            // Half a chip per axis, so with a chip size of 64 the NE arrow sits at (32, 32, 0)
            // from the character.
            var step = Config.ActualMapChipSize / 2f;
            _directions = new List<Direction> {
                new Direction {
                    dir = Dir.N,
                    offset = new Vector3(0, step, 0),
                },
                new Direction {
                    dir = Dir.NE,
                    offset = new Vector3(step, step, 0),
                },
                new Direction {
                    dir = Dir.E,
                    offset = new Vector3(step, 0, 0),
                },
                new Direction {
                    dir = Dir.SE,
                    offset = new Vector3(step, -step, 0),
                },
                new Direction {
                    dir = Dir.S,
                    offset = new Vector3(0, -step, 0),
                },
                new Direction {
                    dir = Dir.SW,
                    offset = new Vector3(-step, -step, 0),
                },
                new Direction {
                    dir = Dir.W,
                    offset = new Vector3(-step, 0, 0),
                },
                new Direction {
                    dir = Dir.NW,
                    offset = new Vector3(-step, step, 0),
                },
            };

            _arrows = new List<GameObject>();
            _marks = new List<GameObject>();
        }

        private void SetupMarks()
        {
            // Marks may be set up only once per instance; a second call fails this assertion.
            Assert.IsTrue(_marks.Count == 0);
            var root = Global.SpriteStudioView;
            for (int i = 0; i < 8; ++i) {
                var box = UnityUtils.Create(BundlePath.GetMapobjCursorTurn(), null);
                box.transform.SetParent(root);
                box.transform.localScale = Utils.GetSpriteStudioScale();
                var root2 = Library_SpriteStudio.Utility.Parts.RootGetChild(box);
                // Each mark plays the "box" animation and stays hidden until Show places it.
                var index = root2.IndexGetAnimation("box");
                root2.AnimationPlay(index);
                box.SetActive(false);
                _marks.Add(box);
            }
        }

        private int GetArrowIndex(Dir dir)
        {
            // Maps a direction to the number in its arrow animation name, in an order that differs
            // from _directions; e.g. Dir.N gives 4 and so "arrow_4".
            Dir[] dirs = {
                Dir.S,
                Dir.SW,
                Dir.W,
                Dir.NW,
                Dir.N,
                Dir.NE,
                Dir.E,
                Dir.SE,
            };
            return Array.IndexOf(dirs, dir);
        }

        private void SetupArrows(Vector3 center)
        {
            Assert.IsTrue(_arrows.Count == 0);
            foreach (var item in _directions) {
                var arrow = UnityUtils.Create(BundlePath.GetMapobjCursorTurn(), null);
                arrow.transform.SetParent(Global.SpriteStudioView);
                arrow.transform.localScale = Utils.GetSpriteStudioScale();
                var root = Library_SpriteStudio.Utility.Parts.RootGetChild(arrow);
                // All arrows use the same prefab and differ only in which animation they play.
                var index = root.IndexGetAnimation($"arrow_{GetArrowIndex(item.dir)}");
                root.AnimationPlay(index);
                arrow.transform.position = center + item.offset;
                _arrows.Add(arrow);
            }
        }

        private void Setup(Vector3 center)
        {
            SetupArrows(center);
            SetupMarks();
        }

        public void Show(Vector3 characterPosition, Dir dir, Loc loc, Floor floor)
        {
            // An empty arrow list means nothing was set up yet, so the first call builds every
            // object around this position.
            if (_arrows.Count == 0) {
                Setup(characterPosition);
            }

            for (int i = 0; i < _arrows.Count; i++) {
                // Only the arrow for dir is active, but all of them are moved to follow the
                // character.
                _arrows[i].SetActive(_directions[i].dir == dir );
                _arrows[i].transform.position = characterPosition + _directions[i].offset;
            }

            // invalid stays true once a wall is met, so marks past a wall stay hidden even over
            // open cells; e.g. a wall at the third cell shows marks 0 and 1 and hides 2 to 7.
            bool invalid = false;
            var loc2 = loc;
            for (int i = 0; i < _marks.Count; i++) {
                // Each pass steps one more cell, so the eight marks cover at most eight cells in a
                // straight line.
                loc2 = loc2.Forward(dir);
                if (floor.IsWallCell(loc2) || invalid) {
                    _marks[i].SetActive(false);
                    invalid = true;
                }
                else {
                    var pos = Utils.SubstituteZ(loc2.ToPosition(), 0.9998f);
                    _marks[i].transform.position = pos;
                    _marks[i].SetActive(true);
                }
            }
        }

        /// <summary>
        /// Before the first Show both lists are empty and this does nothing.
        /// </summary>
        public void Hide()
        {
            for (int i = 0; i < _arrows.Count; i++) {
                _arrows[i].SetActive(false);
            }
            for (int i = 0; i < _marks.Count; i++) {
                _marks[i].SetActive(false);
            }
        }
    }
}
