/*
 * Wraps a GameObject drawn by SpriteStudio. The constructor finds the SpriteStudio root under the
 * object, Visible toggles whether the object is active, and the z helpers keep its z between 0 for
 * front and 1 for back. Dispose destroys the GameObject only on its first call. BomberHelper
 * switches its object's SpriteStudio root to the active blast mode when Start runs.
 */
using System;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using UnityEngine;


namespace InGame
{
    public class BomberHelper : MonoBehaviour
    {
        private void Start()
        {
            GetComponent<Script_SpriteStudio_Root>().ChangeBlastMode(BlastMode.Active);
        }
    }

    public abstract class SpriteStudioObject : IDisposable
    {
        protected GameObject GameObject { get; private set; }
        protected Script_SpriteStudio_Root Root { get; private set; }
        public bool IsDisposed { get; private set; }

        public virtual bool Visible
        {
            get => GameObject.activeSelf;
            set
            {
                if (GameObject.activeSelf != value)
                {
                    GameObject.SetActive(value);
                }
            }
        }

        public SpriteStudioObject(GameObject gameObject)
        {
            GameObject = gameObject;
            Root = Library_SpriteStudio.Utility.Parts.RootGetChild(gameObject);
            Assert.IsNotNull(Root);
        }

        public Transform GetBody()
        {
            // A missing body part only trips the assertion, so callers otherwise receive whatever
            // Find returns.
            var r = Root.transform.Find("position/body"); //ハードコードだけど変わらないので
            Assert.IsNotNull(r);
            return r;
        }

        public virtual void Dispose()
        {
            // Later calls return here, so the GameObject is destroyed just once.
            if (IsDisposed)
                return;

            IsDisposed = true;
            UnityEngine.Object.Destroy(GameObject);
        }

        public void BringToFront()
        {
            GameObject.transform.position = Utils.SubstituteZ(GameObject.transform.position, 0.0f);
        }

        public void BringToBack()
        {
            GameObject.transform.position = Utils.SubstituteZ(GameObject.transform.position, 1.0f);
        }

        public void SetPositionZ(float z)
        {
            // Out-of-range values are clamped into the front-to-back range, so 1.5 becomes 1 and
            // -0.2 becomes 0.
            GameObject.transform.position = Utils.SubstituteZ(GameObject.transform.position, Utils.Clamp(z, 0.0f, 1.0f));
        }
    }
}
