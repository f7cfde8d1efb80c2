/*
 * Holds one player's view of a slot tournament. The server's TournamentResult is copied in through
 * UpdateFromTournamentResult, and IsStart becomes true once that call has stored a non-empty id.
 * Both constructors add three empty TournamentRank entries, so ranks has three slots before any
 * data arrives. UserId is read from the UserController singleton each time rather than stored.
 */
using System;
using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using SimpleJson;

namespace Assets.Casino.Scripts.Model
{
    public class Tournament
    {
        public List<TournamentRank> ranks { get; set; }
        public long chips { get; set; }

        public long betTotal { get; set; }

        public long totalPrize { get; set; }

        public float tournamentLeftTime { get; set; }

        public bool IsCompleted; 

        public int UserId
        {
            get
            {
                return UserController.Instance.User.id;
            }
        }
        public int UserRank { get; set; }

        public string TournamentId;

        public string SlotCode;
        public TournamentGroup TournamentGroup;

        public DateTime StartTime;

        public DateTime EndTime;

        /// <summary>
        /// Unlike the parameterless constructor, this one uses the given group and leaves UserRank
        /// at its default of 0.
        /// </summary>
        public Tournament(String slotCode, TournamentGroup group)
        {
            SlotCode = slotCode;
            ranks = new List<TournamentRank>();
            TournamentGroup = group;
            IsCompleted = false;
            ranks.Add(new TournamentRank());
            ranks.Add(new TournamentRank());
            ranks.Add(new TournamentRank());
        }

        public Tournament()
        {
            UserRank = 1000;
            ranks = new List<TournamentRank>();
            TournamentGroup = new TournamentGroup();
            IsCompleted = false;
            ranks.Add(new TournamentRank());
            ranks.Add(new TournamentRank());
            ranks.Add(new TournamentRank());
        }

        public bool IsStart
        {
            get
            {
                return !String.IsNullOrEmpty(TournamentId);
            }
        }

        /// <summary>
        /// Copies every result field except ranks and UserRank; the two time strings are turned
        /// into DateTime values by JsonHelper.
        /// </summary>
        public void UpdateFromTournamentResult(TournamentResult result)
        {
            tournamentLeftTime = result.tournamentLeftTime;
            TournamentId = result.id;
            StartTime = JsonHelper.ConvertJsonStringToDateTime(result.startTime);
            EndTime = JsonHelper.ConvertJsonStringToDateTime(result.endTime);
            chips = result.chips;
            betTotal = result.betTotal;
            totalPrize = result.totalPrize;
            IsCompleted = result.complete;
            // A tournament with no chips gets the placeholder rank 1000, the same value the
            // parameterless constructor starts with; with chips, UserRank keeps whatever it
            // already held.
            if (chips == 0)
            {
                UserRank = 1000;
            }
        }
    }
}
