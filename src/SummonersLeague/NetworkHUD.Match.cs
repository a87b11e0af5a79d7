using UnityEngine.Networking;
using UnityEngine.Networking.Match;

namespace SummonersLeague
{
    /// <summary>
    /// The matchmaker's answers: a created match is hosted, a joined one is played as client.
    /// </summary>
    public partial class NetworkHUD
    {
        public void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            // The NetworkManager starts hosting the match when it was created.
            this.netManager.OnMatchCreate(success, extendedInfo, matchInfo);

            this.OnMatchConnected(success);
        }

        public void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            // The NetworkManager starts the client when the match was joined.
            this.netManager.OnMatchJoined(success, extendedInfo, matchInfo);

            this.OnMatchConnected(success);
        }

        private void OnMatchConnected(bool success)
        {
            this.connecting = false;

            if (!success && this.failedConnectCallback != null)
            {
                this.failedConnectCallback();
            }
        }

        /// <summary>
        /// Unlists the match; with disconnect the connection is dropped once it is hidden, as on
        /// quit and cancel, while a pause only hides it.
        /// </summary>
        public void HideServer(bool disconnect)
        {
            var matchInfo = this.netManager.matchInfo;
            if (matchInfo == null)
            {
                if (disconnect)
                {
                    this.DisconnectFromServer();
                }

                return;
            }

            this.netManager.matchMaker.SetMatchAttributes(matchInfo.networkId, false, 0,
                disconnect ? new NetworkMatch.BasicResponseDelegate(this.OnServerHidden) : this.netManager.OnSetMatchAttributes);
        }

        public void OnDropConnection(bool success, string extendedInfo)
        {
            this.netManager.OnDropConnection(success, extendedInfo);

            if (NetworkServer.active)
            {
                this.netManager.StopHost();
            }
            else
            {
                this.netManager.StopClient();
            }

            this.connecting = false;
            this.isConnected = false;
        }
    }
}
