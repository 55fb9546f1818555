using System;

namespace ALLATRO.Sdk.Services.Interfaces
{
    public enum ServiceType
    {
        MORE_GAME
    }

    /// <summary>
    /// A service of the SDK that the back key can close.
    /// </summary>
    public interface IG2Service
    {
        bool OnBack();
    }

    public interface IMoreGamesManager
    {
        void RegisterListener(Action onLoaded, Action<int, string> onFailedToLoad, Action onOpened, Action onClosed, Action onLeavingApplication, Action<int> onGetReward);
        bool IsMoreGamesShowing();
        bool IsMoreGamesLoading();
        void LoadMoreGames(int offset = 0, int limit = 0, bool isGetNew = false);
        bool ShowMoreGames();
        bool HideMoreGames();
    }
}
