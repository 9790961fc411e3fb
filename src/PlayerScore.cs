using System;
using System.Collections.Generic;

namespace AvaBash
{
    /// <summary>
    /// One player's result in a round, and the places they have won. Sorting a list of these puts
    /// the highest score first.
    /// </summary>
    public class PlayerScore : IComparable<PlayerScore>
    {
        public enum PlayerTypes
        {
            Player,
            AI
        }

        public string Player;
        public PlayerTypes PlayerType;
        public float Score;

        /// <summary>
        /// This round's place.
        /// </summary>
        public int CurrentPlace;

        public int FirstPlaces;
        public int SecondPlaces;
        public int ThirdPlaces;
        public int FourthPlaces;

        public PlayerScore(string player, PlayerTypes playerType, float score)
        {
            Player = player;
            PlayerType = playerType;
            Score = score;
        }

        public int CompareTo(PlayerScore other)
        {
            return other.Score.CompareTo(Score);
        }
    }

    /// <summary>
    /// The running table of places per player across rounds.
    /// </summary>
    public class PlayerScoreTable : List<PlayerScore>
    {
        /// <summary>
        /// Adds a round's placing: a player already in the table gets the place counts added to
        /// theirs, a new player is added.
        /// </summary>
        public void AddScore(PlayerScore playerScore)
        {
            PlayerScore entry = Find(s => s.Player == playerScore.Player);
            if (entry == null)
            {
                Add(playerScore);
                return;
            }

            entry.Score = playerScore.Score;
            entry.CurrentPlace = playerScore.CurrentPlace;
            entry.FirstPlaces += playerScore.FirstPlaces;
            entry.SecondPlaces += playerScore.SecondPlaces;
            entry.ThirdPlaces += playerScore.ThirdPlaces;
            entry.FourthPlaces += playerScore.FourthPlaces;
        }
    }
}
