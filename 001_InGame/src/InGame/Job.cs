/*
 * Wraps a callback that receives the turn number; each Update runs it and stores its result as
 * Finished, with true meaning nothing is left to do.
 */
using System;

namespace InGame
{
    /// <summary>
    /// 暇な時に処理したいことをこれで指示する。
    /// </summary>
    public class Job
    {
        private Func<int, bool> _action;

        public bool Finished { get; private set; } //もうすることないか

        public Job(Func<int, bool> action)
        {
            _action = action;
        }

        public void Update(int turn)
        {
            Finished = _action(turn);
        }
    }
}
