/*
 * Routes each queued server Message to a handler fetched by name from GameManager and chosen by
 * the message's Type. The constructor fills the Type-to-handler table, and Client's HandleQuest
 * calls HandleMsg once per message.
 */
using GaldeTro;
using GaldeTro.Net;
using System;
using System.Collections.Generic;

namespace GaldeTro.Net
{
    public delegate void AHandleMsg(Message m);
    public class MsgHandler
    {
        /// <summary>
        /// Keys are message Types; a Type with no entry here, other than 0 and 2, throws
        /// KeyNotFoundException at dispatch.
        /// </summary>
        private Dictionary<int, AHandleMsg> cache = new Dictionary<int, AHandleMsg>();

        public Queue<Message> Quests = new Queue<Message>();

        public MsgHandler()
        {
            cache[1] = GameManager.GetVar<AHandleMsg>("msg/system", "HandleMsg");
            cache[3] = GameManager.GetVar<AHandleMsg>("msg/info", "HandleMsg");
            cache[4] = GameManager.GetVar<AHandleMsg>("msg/sgs", "HandleMsg");
            cache[5] = GameManager.GetVar<AHandleMsg>("msg/game", "HandleMsg");
            cache[6] = GameManager.GetVar<AHandleMsg>("msg/run", "HandleMsg");
            cache[7] = GameManager.GetVar<AHandleMsg>("msg/load", "HandleMsg");
            cache[9] = GameManager.GetVar<AHandleMsg>("msg/map", "HandleMsg");
        }

        public void HandleMsg()
        {
            // Callers must check Quests.Count first, since Dequeue on an empty queue throws.
            Message m = Quests.Dequeue();
            if (m.Type == 2)
            {
                // Heartbeat reply: marks receive for Client's heartbeat check and is not
                // dispatched further.
                Client.Instance.receive = true;
                Client.Instance.failNum = 0;
                return;
            }
            if (m.Type == 0) return;
            // The message being handled is published in Config.message before its handler runs.
            Config.message = m;
            cache[m.Type](m);
        }

    }
}
