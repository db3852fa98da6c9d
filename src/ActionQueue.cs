using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs queued actions strictly one at a time in insertion order, waiting each entry's pre-delay
/// before and post-delay after its action.
/// </summary>
public class ActionQueue : MonoBehaviour
{
    private bool isExecutingQueue = false;
    private int stopCount = 0;

    List<DelayedAction> actions = new List<DelayedAction>();

    public class DelayedAction
    {
        public Action action;
        public float preDelay;
        public float postDelay;

        public DelayedAction(Action action, float preDelay = 0f, float postDelay = 0f){
            this.action = action;
            this.preDelay = preDelay;
            this.postDelay = postDelay;
        }
    }

    public int Count { get { return actions.Count; } }
    
    public void Add(Action action, float preDelay = 0f, float postDelay = 0f){
        actions.Add(new DelayedAction(action, preDelay, postDelay));
        RunQueue();
    }

    /// <summary>
    /// Clears pending delays and actions; an action already running finishes, but its callback
    /// chain is cancelled with the coroutines and does not go on after its post-delay.
    /// </summary>
    public void Stop(){
        isExecutingQueue = false;
        stopCount++;
        StopAllCoroutines();
        actions.Clear();
    }

    private void RunQueue(){
        // Guards against a second chain starting while one is active, so Add during a running
        // queue only appends.
        if (isExecutingQueue) return;
        isExecutingQueue = true;
        ExecuteAction();
    }

    private void ExecuteAction(){
        if (actions.Count == 0){
            isExecutingQueue = false;
            return;
        }

        DelayedAction nextAction = actions[0];
        // Removed before running, so an action that calls Add or Stop sees the queue without
        // itself.
        actions.RemoveAt(0);

        int chainStopCount = stopCount;
        DelayFunction(nextAction.action, nextAction.preDelay, () => {
            // A Stop during the action ends this chain, so a chain started after it runs alone.
            if (chainStopCount == stopCount)
                DelayFunction(() => ExecuteAction(), nextAction.postDelay);
        });
    }

    private void DelayFunction(Action function, float delay, Action callback = null){
        // Zero delay runs synchronously, so a queue of zero-delay actions executes entirely inside
        // the first Add call.
        if (delay == 0f){
            function();
            callback?.Invoke();
        } else {
            StartCoroutine(DelayFunctionCoroutine(function, delay, callback));
        }
    }

    private IEnumerator DelayFunctionCoroutine(Action function, float delay, Action callback){
        yield return new WaitForSeconds(delay);
        function();
        callback?.Invoke();
    }
}
