// Stands in for the PlayFab client SDK (the game's online back end): the object that carries the
// answers. Each answer reaches its callback on the next frame, as one from the network would come
// later; the logged-in player's session lives here, in memory, as the SDK keeps its ticket.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayFab.Internal
{
    public class PlayFabHttp : MonoBehaviour
    {
        static PlayFabHttp instance;

        public string playFabId;
        List<Action> pending = new List<Action>();

        public static PlayFabHttp Instance
        {
            get
            {
                if (instance == null)
                    instance = new GameObject("PlayFabHttp").AddComponent<PlayFabHttp>();
                return instance;
            }
        }

        public static void Send(Action answer)
        {
            Instance.pending.Add(answer);
        }

        void Update()
        {
            List<Action> answers = pending;
            pending = new List<Action>();
            foreach (Action answer in answers)
                answer();
        }
    }
}
