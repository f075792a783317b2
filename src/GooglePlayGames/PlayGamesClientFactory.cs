/*
 * Picks the Play Games client: a DummyClient when running in the editor, otherwise the Android
 * client.
 */
namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    class PlayGamesClientFactory
    {
        public PlayGamesClientFactory()
        {
        }

        internal static IPlayGamesClient GetPlatformPlayGamesClient()
        {
            if (UnityEngine.Application.isEditor)
            {
                return new DummyClient();
            }

            return new GooglePlayGames.Android.AndroidClient();
        }
    }
}
