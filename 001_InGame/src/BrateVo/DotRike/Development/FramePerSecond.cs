using UnityEngine;

namespace BrateVo.DotRike.Development
{
    /// <summary>
    /// Counts the frames drawn and gives the rate of the last half second, for the debug overlay.
    /// </summary>
    public class FramePerSecond : MonoBehaviour
    {
        const float Interval = 0.5f;

        int _frames;
        float _elapsed;
        float _fps;

        void Update()
        {
            _frames++;
            _elapsed += Time.unscaledDeltaTime;
            if (_elapsed >= Interval)
            {
                _fps = _frames / _elapsed;
                _frames = 0;
                _elapsed = 0f;
            }
        }

        public string GetFps()
        {
            return "FPS " + _fps.ToString("0.0");
        }
    }
}
