/*
 * Makes an enemy pick up the bread lying on its own cell: the field item is removed first, and
 * then the enemy's bread-eating routine runs with that item.
 */
using System.Collections;
using System.Collections.Generic;

using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// 敵がフィールド上のパンを拾う。
    /// </summary>
    public class ActEnemyTakeBread : ActEnemyBase
    {
        private FieldItemContentModel _breadItem;

        public ActEnemyTakeBread(Enemy enemy, FieldItemContentModel breadItem) : base(enemy)
        {
            _breadItem = breadItem;
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            Assert.IsTrue(_breadItem.Loc == Actor.Loc);
            sys.RemoveFieldItem(_breadItem);
            yield return Enemy.AwakeByEatingBread(_breadItem.Item, sys);
        }
    }
}
