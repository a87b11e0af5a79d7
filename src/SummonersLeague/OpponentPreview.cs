using UnityEngine;
using UnityEngine.UI;
using SummonersLeague.Menu;

namespace SummonersLeague
{
    /// <summary>
    /// Shows who the match is against before it starts: the opponent's name and picture, under
    /// the title of the map point played, as the map shows them.
    /// </summary>
    public class OpponentPreview : MonoBehaviour
    {
        [SerializeField]
        private Text opponentName;
        [SerializeField]
        private Image opponentPicture;
        [SerializeField]
        private Text matchTitle;

        public void SetOpponentPreview(int opponentID, int mapIndex)
        {
            if (mapIndex >= 0 && mapIndex < Map.mapData.Count)
            {
                matchTitle.text = Map.mapData[mapIndex].title;
            }

            int index = Map.opponents.FindIndex(opponent => opponent.id == opponentID);
            if (index >= 0)
            {
                opponentName.text = Map.opponents[index].name;
                if (ResourceManager.Instance.OpponentSprites.ContainsKey(Map.opponents[index].picture_id))
                {
                    opponentPicture.sprite = ResourceManager.Instance.OpponentSprites[Map.opponents[index].picture_id];
                }
            }
        }
    }
}
