/*
 * UI observer that is handed the current GameSessionModel.
 */
using UnityEngine;
using pelvotro.pangolin.commands;

namespace UI.HUD
{
	public interface IGameSessionObserver
	{
		void SetGameSession(GameSessionModel gameSession);

	}
}
