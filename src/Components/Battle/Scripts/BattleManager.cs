/*
 * Tracks whether a battle is running and swaps screens around it. On the start sub-event it
 * records the views visible at that moment, hides them and shows 战斗界面; on the end sub-event it
 * hides 战斗界面 and calls AfterBattle on exactly those recorded views.
 */
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using UnityEngine;

namespace Components.Battle.Scripts
{
    /// <summary>
    /// The battle scene's manager: its camera, and whether a battle is going on. When a battle begins,
    /// the views showing give way to the battle screen; when it ends, they get AfterBattle.
    /// </summary>
    public class BattleManager : MonoBehaviour
    {
        public static BattleManager Instance { get; private set; }
        public static bool IsBattleActive { get; private set; }
        public Camera BattleCamera;
        /// <summary>
        /// Starts empty, so an end event without a prior start calls AfterBattle on nothing.
        /// </summary>
        private BaseViewModel[] _viewsBeforeBattle = new BaseViewModel[0];

        private void Awake()
        {
            Instance = this;
        }

        private void OnEnable()
        {
            NetworkFactory.AddSubEventListener(SubEventCode.战斗_开始, On战斗_开始);
            NetworkFactory.AddSubEventListener(SubEventCode.战斗_结束, On战斗_结束);
        }

        private void OnDisable()
        {
            NetworkFactory.RemoveSubEventListener(SubEventCode.战斗_开始, On战斗_开始);
            NetworkFactory.RemoveSubEventListener(SubEventCode.战斗_结束, On战斗_结束);
            // Disabling clears the flag, because no end event will arrive once the listeners are
            // removed.
            IsBattleActive = false;
        }

        private void On战斗_开始(EventData response)
        {
            IsBattleActive = true;
            // A snapshot: views without a UIView or not visible at the start are not hidden and
            // get no AfterBattle.
            _viewsBeforeBattle = FindObjectsOfType<BaseViewModel>().Where(v => v.View != null && v.View.IsVisible).ToArray();
            foreach (var view in _viewsBeforeBattle)
            {
                view.View.Hide();
            }
            战斗界面.Instance.View.Show();
        }

        private void On战斗_结束(EventData response)
        {
            IsBattleActive = false;
            战斗界面.Instance.View.Hide();
            foreach (var view in _viewsBeforeBattle)
            {
                view.RunAfterBattle();
            }
            // Cleared so that a repeated end event does not run AfterBattle twice.
            _viewsBeforeBattle = new BaseViewModel[0];
        }
    }
}
