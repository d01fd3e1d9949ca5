/*
 * Progress data for initial-read events: the constructor sets all four fields, and the public
 * getters with protected setters mean only derived classes can change them after construction.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    public partial class InitialReadProgressEventArgs : EventArgs
    {
        private int totalSteps;
        private string timeRemaining;
        private int currentStep;
        private string message;


        /// <summary>
        /// Note that message comes before timeRemaining in the argument order; steps are not
        /// checked, so a currentStep larger than totalSteps is accepted.
        /// </summary>
        public InitialReadProgressEventArgs(int totalSteps, int currentStep, string message,
            string timeRemaining)
        {
            this.totalSteps = totalSteps;
            this.currentStep = currentStep;
            this.message = message;
            this.timeRemaining = timeRemaining;
        }


        public int TotalSteps
        {
            get
            {
                return totalSteps;
            }
            protected set
            {
                totalSteps = value;
            }
        }


        public int CurrentStep
        {
            get
            {
                return currentStep;
            }
            protected set
            {
                currentStep = value;
            }
        }

        public String Message
        {
            get
            {
                return message;
            }
            protected set
            {
                message = value;
            }
        }

        /// <summary>
        /// Time remaining is kept as text, so callers pass it already formatted.
        /// </summary>
        public String TimeRemaining
        {
            get
            {
                return timeRemaining;
            }
            protected set
            {
                timeRemaining = value;
            }
        }
    }
}
