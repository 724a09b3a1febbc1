// Stand-in for the SpriteStudio 5 player (its root component Script_SpriteStudio_Root and the Library_SpriteStudio
// helpers). There is no animation data here: nothing is drawn and nothing plays. A play request is accepted and the
// animation is at once reported finished (AnimationCheckPlay is false, FrameNoNow stays at the requested start
// frame). Animation and part names get indices in the order they are first asked for; hiding parts, swapping textures
// and blending a color are accepted and show nothing.
using System.Collections.Generic;
using Library_SpriteStudio;
using UnityEngine;

public class Script_SpriteStudio_Root : MonoBehaviour
{
    public enum PlayStyle
    {
        NO_CHANGE = -1,
    }

    private readonly List<string> m_AnimationNames = new List<string>();
    private readonly List<string> m_PartNames = new List<string>();
    private ColorBlendOverwrite m_ColorBlend;
    private int m_FrameNo;

    public float RateOpacity { get; set; } = 1f;

    public int FrameNoNow => m_FrameNo;

    /// <summary>The name's index in the list, the name added when first asked for; -1 for no name.</summary>
    private static int IndexOf(List<string> names, string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return -1;
        }
        if (!names.Contains(name))
        {
            names.Add(name);
        }
        return names.IndexOf(name);
    }

    public int IndexGetAnimation(string name) => IndexOf(m_AnimationNames, name);

    /// <summary>Accepts the request; it finishes at once, at its start frame.</summary>
    public bool AnimationPlay(int No = -1, int TimesPlay = -1, int FrameInitial = -1, float RateTime = 0f,
        PlayStyle KindStylePlay = PlayStyle.NO_CHANGE, string LabelStart = "", int FrameOffsetStart = int.MinValue,
        string LabelEnd = "", int FrameOffsetEnd = int.MaxValue)
    {
        if (No < -1)
        {
            return false;
        }
        m_FrameNo = FrameInitial >= 0 ? FrameInitial : 0;
        return true;
    }

    public void AnimationStop()
    {
    }

    public bool AnimationCheckPlay() => false;

    /// <summary>The id of the named part (0 is the root).</summary>
    public int IDGetParts(string Name)
    {
        var i = IndexOf(m_PartNames, Name);
        return i < 0 ? -1 : i + 1;
    }

    public bool HideSetForce(int IDParts, bool FlagSwitch, bool FlagSetChild = false) => IDParts >= 0;

    public bool TextureChangeTableMaterial(int Index, Texture DataTexture) => Index >= 0 && DataTexture != null;

    public ColorBlendOverwrite DataGetColorBlendOverwrite() => m_ColorBlend ?? (m_ColorBlend = new ColorBlendOverwrite());

    public void DataReleaseColorBlendOverwrite() => m_ColorBlend = null;
}

namespace Library_SpriteStudio
{
    public enum KindColorOperation
    {
        MIX = 1,
    }

    /// <summary>A color blended over every part (nothing is drawn here).</summary>
    public class ColorBlendOverwrite
    {
        public void SetOverall(KindColorOperation operation, ref Color color)
        {
        }
    }
}

namespace Library_SpriteStudio.Utility
{
    public static class Parts
    {
        /// <summary>The SpriteStudio root on the object or below it (inactive ones too), or null.</summary>
        public static Script_SpriteStudio_Root RootGetChild(GameObject GameObjectParent)
        {
            if (GameObjectParent == null)
            {
                return null;
            }
            return GameObjectParent.GetComponentInChildren<Script_SpriteStudio_Root>(true);
        }
    }
}
