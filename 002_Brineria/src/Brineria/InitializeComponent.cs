/*
 * Runs OnInitialize once, using bit 0 of state as the done flag. It runs on OnEnable or Start as
 * AutoInitialize chooses, or only through Initialize when AutoInitialize is Manual.
 */
using UnityEngine;
using BRARIMEX;
namespace Brineria
{
    public class InitializeComponent : MonoBehaviour
    {
        protected enum InitializeTime { Enable, Start, Manual }
        protected const int INITIALIZE_BIT = 0;

        protected Bit8 state;

        public bool Initialize()
        {
            if (state[INITIALIZE_BIT]) return false;
            OnInitialize();
            // The bit is set after OnInitialize, so if OnInitialize throws, a later Initialize
            // call tries again.
            state.SetUnsafe(INITIALIZE_BIT);
            return true;
        }

        protected virtual InitializeTime AutoInitialize { get { return InitializeTime.Start; } }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnEnable()
        {
            if (AutoInitialize == InitializeTime.Enable && state.Set(INITIALIZE_BIT))
                OnInitialize();
        }

        protected virtual void Start()
        {
            if (AutoInitialize == InitializeTime.Start && state.Set(INITIALIZE_BIT))
                OnInitialize();
        }


    }
}
