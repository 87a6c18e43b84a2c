/*
 * A small frame-driven state machine. Each State bundles optional enter, update and leave
 * callbacks for one key of type T. StateMachine switches between registered states either at once
 * or after a delay that is counted down in Update. Update must be called once per frame, because
 * both the delay countdown and the time-in-state counter advance there by Time.deltaTime.
 */
using System.Collections.Generic;
using Velverix.AWS;
using UnityEngine;

namespace Velverix.AWS
{
    internal class State<T>
    {
        public ActionEventHandler OnStateEnter;
        public ActionEventHandler OnStateUpdate;
        public ActionEventHandler OnStateLeave;

        public T StateType;

        public State()
        {
        }

        public void TriggerEnter()
        {
            if (OnStateEnter != null)
            {
                OnStateEnter();
            }
        }

        public void TriggerUpdate()
        {
            if (OnStateUpdate != null)
            {
                OnStateUpdate();
            }
        }

        public void TriggerLeave()
        {
            if (OnStateLeave != null)
            {
                OnStateLeave();
            }
        }
    }

    internal class StateMachine<T>
    {
        private State<T> m_currentState;
        private State<T> m_previousState;
        private State<T> m_delayedState;
        private float m_delay;
        private float m_timeInState;
        private List<State<T>> m_states = new List<State<T>>();

        public StateMachine()
        {
        }

        public float TimeInState
        {
            get
            {
                return m_timeInState;
            }
        }

        public bool HasCurrentState
        {
            get
            {
                return !(m_currentState == null);
            }
        }

        /// <summary>
        /// Throws when no state has been entered yet, so check HasCurrentState first.
        /// </summary>
        public T CurrentStateType
        {
            get
            {
                return m_currentState.StateType;
            }
        }

        public bool HasPreviousState
        {
            get
            {
                return !(m_previousState == null);
            }
        }

        public void AddState(T stateType, ActionEventHandler stateEnterCallback = null, ActionEventHandler stateUpdateCallback = null, ActionEventHandler stateLeaveCallback = null)
        {
            State<T> state = new State<T>();
            state.StateType = stateType;
            // Adding a null delegate leaves the event null, and the trigger methods skip null
            // events, so a missing callback does nothing.
            state.OnStateEnter += stateEnterCallback;
            state.OnStateUpdate += stateUpdateCallback;
            state.OnStateLeave += stateLeaveCallback;

            m_states.Add(state);
        }

        public bool TriggerState(T stateType)
        {
            State<T> state = FindState(stateType);
            if (state != null)
            {
                return TriggerState(state);
            }

            return false;
        }

        public bool TriggerPreviousState()
        {
            if (m_previousState != null)
            {
                return TriggerState(m_previousState);
            }

            return false;
        }

        public bool TriggerState(T stateType, float delay)
        {
            State<T> state = FindState(stateType);

            // Overwrites any pending delayed switch. An unknown type stores null, which cancels
            // the pending switch and returns false.
            m_delay = delay;
            m_delayedState = state;

            return !(state == null);
        }

        private bool TriggerState(State<T> state)
        {
            if (state == null)
            {
                return false;
            }

            // The state being left becomes the previous state, so calling TriggerPreviousState
            // twice swaps back and forth. Re-triggering the current state runs its leave and enter
            // callbacks again and resets the timer.
            m_previousState = m_currentState;
            if (m_currentState != null)
            {
                m_currentState.TriggerLeave();
            }

            m_currentState = state;
            if (state != null)
            {
                state.TriggerEnter();
                m_timeInState = 0f;
            }

            return !(state == null);
        }

        public void Update()
        {
            if (m_delayedState != null)
            {
                // The switch fires on the first Update after the delay drops below zero. A delay
                // of 0.5 with 0.2-second frames goes 0.3, 0.1, -0.1 and switches on the fourth
                // call.
                if (m_delay < 0f)
                {
                    TriggerState(m_delayedState);
                    m_delayedState = null;
                }
                else
                {
                    m_delay -= Time.deltaTime;
                }
            }
            else if (m_currentState != null)
            {
                // While a delayed switch is pending, the current state gets no update calls and
                // its time does not grow.
                m_currentState.TriggerUpdate();
                m_timeInState += Time.deltaTime;
            }
        }

        private State<T> FindState(T stateType)
        {
            for (int i = 0; i < m_states.Count; i++)
            {
                State<T> state = m_states[i];
                // States are matched only by hash code, so the first registered state whose key
                // has the same hash is returned.
                if (state.StateType.GetHashCode() == stateType.GetHashCode())
                {
                    return state;
                }
            }

            return null;
        }

        public bool WasPreviousState(T stateType)
        {
            if (m_previousState != null && m_previousState.StateType.GetHashCode() == stateType.GetHashCode())
            {
                return true;
            }

            return false;
        }
    }
}
