/*
 * Keeps a last-in-first-out pool of prebuilt enemies. Stock creates one at Loc.Zero, stops its
 * animation and hides it. Pop hands back the most recently stocked enemy. Dispose disposes only
 * the enemies still held.
 */
using BrateVo.DotRike;
using System;
using System.Collections.Generic;

namespace InGame
{
    public class EnemyStocker : IDisposable
    {
        public int StockCount { get { return _stocks.Count; } }

        Stack<Enemy> _stocks = new Stack<Enemy>();

        public void Dispose()
        {
            foreach (var stock in _stocks) {
                stock.Dispose();
            }
            _stocks.Clear();
        }

        public void Stock(EnemyMaster enemyMaster, GameSettingMasterDungeon settingMaster)
        {
            Assert.IsNotNull(enemyMaster);
            var enemy = EnemyFactory.Create(enemyMaster, Loc.Zero, settingMaster);
            enemy.StopAnimation();
            enemy.Visible = false;
            _stocks.Push(enemy);
        }

        /// <summary>
        /// The stock must not be empty, so callers should check StockCount first.
        /// </summary>
        public Enemy Pop()
        {
            Assert.IsTrue(_stocks.Count > 0);
            return _stocks.Pop();
        }
    }
}
