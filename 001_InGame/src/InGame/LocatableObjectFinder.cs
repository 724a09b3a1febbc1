/*
 * Builds two lookups over a set of located objects once, at construction: one from each occupied
 * cell to its object, and one from a room id to the objects whose anchor cell lies in that room.
 * Quad objects register every cell that GetLocs returns, so Find on any of those cells returns the
 * same object. Find and GetObjects only read these lookups. On a miss they return default(T) or a
 * shared empty array.
 */
using System;
using System.Collections.Generic;
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// 位置情報を持つ Entity を管理するクラス
    /// </summary>
    public struct LocatableObjectFinder<T> where T : ILocatable
    {
        /// <summary>
        /// This single empty array is returned for every room that has no objects, so GetObjects
        /// allocates nothing on a miss.
        /// </summary>
        static readonly T[] EmptyObjects = new T[] {};

        /// <summary>
        /// 配置情報
        /// </summary>
        Dictionary<Loc, T> _objectMap;

        /// <summary>
        /// 部屋に配置されたオブジェクト
        /// </summary>
        Dictionary<int, List<T>> _roomObjects;

        public LocatableObjectFinder(IEnumerable<T> objects, Func<Loc, int?> getRoomId)
        {
            _objectMap = new Dictionary<Loc, T>();
            _roomObjects = new Dictionary<int, List<T>>();

            foreach (var obj in objects)
            {
                if(obj.IsQuad)
                {
                    // 2 x 2
                    foreach (var loc in obj.GetLocs())
                    {
                        // Dictionary.Add throws ArgumentException if two objects claim the same
                        // cell, so overlapping placements make construction fail.
                        _objectMap.Add(loc, obj);    
                    }
                }
                else
                {
                    // 1 x 1
                    _objectMap.Add(obj.Loc, obj);
                }

                // Only the anchor Loc decides the room, so a quad object is listed under its
                // anchor's room alone. An object whose anchor gets a null room id can still be
                // found by cell, but it belongs to no room list.
                var roomId = getRoomId(obj.Loc);
                if (roomId != null)
                {
                    AddRoomObject(roomId.Value, obj);
                }
            }
        }

        private void AddRoomObject(int roomId, T obj)
        {
            List<T> list;
            if (_roomObjects.TryGetValue(roomId, out list))
            {
                list.Add(obj);
                return;
            }

            list = new List<T>();
            list.Add(obj);
            _roomObjects[roomId] = list;
        }

        /// <summary>
        /// 座標を指定して、配置されたオブジェクトを返す
        /// </summary>
        public T Find(Loc loc)
        {
            T obj;
            if (_objectMap.TryGetValue(loc, out obj))
            {
                return obj;
            }

            return default(T);
        }

        /// <summary>
        /// 部屋に配置されたオブジェクトを返す
        /// </summary>
        public IEnumerable<T> GetObjects(int roomId)
        {
            List<T> objs;
            if (_roomObjects.TryGetValue(roomId, out objs))
            {
                return objs;
            }

            return EmptyObjects;
        }
    }
}
