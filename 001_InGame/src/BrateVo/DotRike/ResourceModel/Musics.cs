/*
 * Defines the background music playlists. Each is a static single-track, looping playlist in the
 * Bgm category at a shared volume, created once when the type initializes. GetPlayList maps a
 * DungeonBgmType to one of these lists and falls back to the normal dungeon track. The public
 * lists can also be used directly, outside that mapping.
 */
using System;
using WelneLio.Audio;

namespace BrateVo.DotRike.ResourceModel
{
	public class Musics
	{
		const string RootPath = "Musics/";
		/// <summary>
		/// This volume is applied to every track made by Create.
		/// </summary>
		const float Volume = 0.4f;

        static readonly IPlayList BgmNormal = Create("BgmNormal", RootPath + "20170429_DotRike_1st_Dungeon");
        static readonly IPlayList BgmIce = Create("BgmIce", RootPath + "20170614_DotRike_Ice");
        static readonly IPlayList BgmVolcano = Create("BgmVolcano", RootPath + "20170615_DotRike_Volcano");
        static readonly IPlayList BgmForest = Create("BgmForest", RootPath + "20170829_DotLike_Dungeon2");
        static readonly IPlayList BgmRemains = Create("BgmRemains", RootPath + "20171118_DotRike_Remains");
        /// <summary>
        /// This literal path equals RootPath + "SatanStage_1".
        /// </summary>
        static readonly IPlayList BgmSatanCastle1 = Create("BgmSatanCastle1", "Musics/SatanStage_1");

        public static readonly IPlayList BgmSatanCastle2 = Create("BgmSatanCastle2", RootPath + "SatanStage_2");
        public static readonly IPlayList BgmBoss = Create("BgmBoss", RootPath + "20180325_DotRike_Boss");
        public static readonly IPlayList BgmEnemyHouse = Create("BgmEnemyHouse", RootPath + "20170830_DotLike_MonsterHouse");
        public static readonly IPlayList BgmTitle = Create("BgmTitle", RootPath + "20170606_DotRike_Title");
        public static readonly IPlayList BgmHome = Create("BgmHome", RootPath + "20170612_DotRike_Home");

        /// <summary>
        /// Create reads only constants, so the order in which the static fields are initialized
        /// does not affect the results.
        /// </summary>
        static IPlayList Create(string name, string path)
        {
            var playList = new PlayList(AudioCategories.Bgm) { Name = name };
            // Each playlist holds one track with the shared volume, a zero TimeSpan and
            // LoopCount.Infinity.
            playList.Tracks.Add(new Track(path, Volume, TimeSpan.Zero, LoopCount.Infinity));
            return playList;
        }

        public static IPlayList GetPlayList(DungeonBgmType bgmType)
		{
			switch (bgmType) 
            {
                case DungeonBgmType.BgmNormal:
                    return BgmNormal;
                case DungeonBgmType.BgmIce:
                    return BgmIce;
                case DungeonBgmType.BgmVolcano:
                    return BgmVolcano;
                case DungeonBgmType.BgmForest:
                    return BgmForest;
                case DungeonBgmType.BgmRemains:
                    return BgmRemains;
                case DungeonBgmType.BgmSatanCastle1:
                    return BgmSatanCastle1;
                case DungeonBgmType.BgmSatanCastle2:
                    return BgmSatanCastle2;
                case DungeonBgmType.BgmBoss:
                    return BgmBoss;
                // Any value without its own case gets BgmNormal. BgmEnemyHouse, BgmTitle and
                // BgmHome are never returned by this switch.
                default:
                    return BgmNormal;
            }
        }
    }
}
