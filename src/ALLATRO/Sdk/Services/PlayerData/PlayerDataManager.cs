using UnityEngine;

namespace ALLATRO.Sdk.Services.PlayerData
{
    /// <summary>
    /// The player as saved on this device (PlayerModel.getMemUser). One who never signed in plays
    /// as a guest with an id of its own.
    /// </summary>
    public class PlayerDataManager
    {
        static PlayerDataManager instance;
        public PlayerModel mPlayer;

        public static PlayerDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayerDataManager();
                }
                return instance;
            }
        }

        PlayerDataManager()
        {
            mPlayer = new PlayerModel();
            mPlayer.getMemUser();
            if (mPlayer.userid.Length == 0)
            {
                mPlayer.userid = System.Guid.NewGuid().ToString("N");
                mPlayer.disname = "Guest";
                mPlayer.savedata();
            }
        }
    }
}
