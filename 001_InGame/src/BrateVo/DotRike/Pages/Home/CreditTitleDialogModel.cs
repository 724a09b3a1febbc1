/*
 * Supplies the data for the credit roll: an ordered array of sections and a flag fixed at
 * construction. Each section is built from a role heading, one or more credited entries and an
 * integer third argument. Nothing in this class changes the array after creation, so consumers
 * read the sections in the order written here.
 */
namespace BrateVo.DotRike.Pages.Home {
    public class CreditTitleDialogModel :
        WelneLio.ComponentModel.DisposeOnDetachingBindableBase {
        /// <summary>
        /// Set only by the constructor; the private setter keeps it fixed for the life of the
        /// model.
        /// </summary>
        public bool IsAutomaticOnly { get; private set; }

        /// <summary>
        /// The field initialiser runs before the constructor body, so each model instance gets its
        /// own array. The third constructor argument takes 160, 300 or 540 depending on the
        /// section.
        /// </summary>
        public CreditTitleContentModel[] ContentModels = new[] {
            new CreditTitleContentModel(
                "Main Programmer", new [] {
                    "Taro Yamada"
                },160),
            new CreditTitleContentModel(
                "Programmers", new [] {
                    "Kenji Mori",
                    "Daichi Ono",
                    "Sho Fujita",
                    "Ryo Hayashi"
                },160),
                new CreditTitleContentModel(
                "Dotter(PixelArt)", new [] {
                    "Jun Nakamura"
                },300),
            new CreditTitleContentModel(
                "Character Designer", new [] {
                    "Mika"
                },160),
            new CreditTitleContentModel(
                "Assistant Map Designer", new [] {
                    "Aya Kimura"
                },160),
            new CreditTitleContentModel(
                "Technical Artist", new [] {
                    "Koji Sato"
                },160),
            new CreditTitleContentModel(
                "Music Composer", new [] {
                    "Hiro Tanaka"
                },300),
            new CreditTitleContentModel(
                "Localization", new [] {
                    "Alex Brown (English)",
                    "Sam Green (English)",
                    "Mei-Ling Chen (T.Chinese)",
                    "Wei-Ting Lin (T.Chinese)",
                    "Li Hsiao-Wen (T.Chinese)",
                    "Yuto Ito (Example Localization)"
                },300),
             new CreditTitleContentModel(
                 "Special Thanks", new[] {
                     "Makoto Suzuki"
                 },300),
                new CreditTitleContentModel(
                    "Producer & Director", new [] {
                        "Satoshi Kato"
                    },540),
                new CreditTitleContentModel(
                    "Produced by", new [] {
                        "Example Studio, Inc."
                    },540)
        };

        public CreditTitleDialogModel(bool isAutomaticOnly) {
            IsAutomaticOnly = isAutomaticOnly;
        }
    }
}
