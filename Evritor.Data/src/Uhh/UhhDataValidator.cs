/*
 * Checks that record ids from a Uhh file arrive in an allowed order, using a small state machine.
 * Each id passed to IsTransitionValid is mapped to a State. The pair of current state and new
 * state is then looked up in a fixed set of allowed transitions, and the state advances only if
 * the pair is there. An unknown id or a pair that is not in the set throws
 * RecordedDataFileInvalidException. A new instance starts at EntryPoint, so the first id must be
 * the start record id 256, then 258, then 259.
 */
using System;
using System.Collections.Generic;

namespace Evritor.Data.Uhh
{
    public class UhhDataValidator
    {
        /// <summary>
        /// Several record ids share one state: four channel header ids map to ChannelRec and a
        /// range of other ids map to AnyOtherRec, so the table rules on kinds of record rather than
        /// on single ids.
        /// </summary>
        public enum State
        {
            EntryPoint, StartRec, HistoryRec, SegmentRec, ChannelRec, BatchHeaderRec, ReferenceRec, SampleRec, EndRec, EndPoint, AnyOtherRec
        }

        /// <summary>
        /// Moves only after a transition passes the check; a rejected id leaves it where it was.
        /// </summary>
        public State CurrentFsmState { get; private set; }

        /// <summary>
        /// Holds the allowed (from, to) pairs; lookups with a freshly built Tuple succeed because
        /// Tuple compares and hashes by its items rather than by reference.
        /// </summary>
        private readonly HashSet<Tuple<State, State>> transitions;
        /// <summary>
        /// Id of the last accepted record, used only in the error message for a rejected
        /// transition; 0 until a record is accepted.
        /// </summary>
        private uint prevId;

        /// <summary>
        /// Sets the start state and fills the transition table, both of which must be in place
        /// before the first IsTransitionValid call.
        /// </summary>
        public UhhDataValidator()
        {
            transitions = new HashSet<Tuple<State, State>>();
            ResetState();
            LoadValidTransitions();
        }

        /// <summary>
        /// From SegmentRec a file may go to channel headers, a batch header or other records, but
        /// not straight to EndRec; EndRec may only be followed by EndPoint, and BatchHeaderRec may
        /// also go directly to EndPoint.
        /// </summary>
        private void LoadValidTransitions()
        {
            // Add all valid transitions
            transitions.Add(new Tuple<State, State>(State.EntryPoint, State.StartRec));
            transitions.Add(new Tuple<State, State>(State.StartRec, State.HistoryRec));
            transitions.Add(new Tuple<State, State>(State.HistoryRec, State.SegmentRec));
            transitions.Add(new Tuple<State, State>(State.SegmentRec, State.ChannelRec));
            transitions.Add(new Tuple<State, State>(State.SegmentRec, State.BatchHeaderRec));
            transitions.Add(new Tuple<State, State>(State.SegmentRec, State.AnyOtherRec));
            transitions.Add(new Tuple<State, State>(State.ChannelRec, State.ChannelRec));
            transitions.Add(new Tuple<State, State>(State.ChannelRec, State.ReferenceRec));
            transitions.Add(new Tuple<State, State>(State.ChannelRec, State.AnyOtherRec));
            transitions.Add(new Tuple<State, State>(State.ChannelRec, State.EndRec));
            transitions.Add(new Tuple<State, State>(State.ChannelRec, State.BatchHeaderRec));
            transitions.Add(new Tuple<State, State>(State.BatchHeaderRec, State.ReferenceRec));
            transitions.Add(new Tuple<State, State>(State.BatchHeaderRec, State.SampleRec));
            transitions.Add(new Tuple<State, State>(State.BatchHeaderRec, State.EndRec));
            transitions.Add(new Tuple<State, State>(State.BatchHeaderRec, State.EndPoint));
            transitions.Add(new Tuple<State, State>(State.BatchHeaderRec, State.AnyOtherRec));
            transitions.Add(new Tuple<State, State>(State.AnyOtherRec, State.AnyOtherRec));
            transitions.Add(new Tuple<State, State>(State.AnyOtherRec, State.ReferenceRec));
            transitions.Add(new Tuple<State, State>(State.AnyOtherRec, State.SampleRec));
            transitions.Add(new Tuple<State, State>(State.AnyOtherRec, State.EndRec));
            transitions.Add(new Tuple<State, State>(State.ReferenceRec, State.AnyOtherRec));
            transitions.Add(new Tuple<State, State>(State.ReferenceRec, State.ReferenceRec));
            transitions.Add(new Tuple<State, State>(State.ReferenceRec, State.SampleRec));
            transitions.Add(new Tuple<State, State>(State.ReferenceRec, State.EndRec));
            transitions.Add(new Tuple<State, State>(State.SampleRec, State.AnyOtherRec));
            transitions.Add(new Tuple<State, State>(State.SampleRec, State.ReferenceRec));
            transitions.Add(new Tuple<State, State>(State.SampleRec, State.SampleRec));
            transitions.Add(new Tuple<State, State>(State.SampleRec, State.EndRec));
            transitions.Add(new Tuple<State, State>(State.EndRec, State.EndPoint));
        }
        
        /// <summary>
        /// Returns nothing: a valid id advances CurrentFsmState and an invalid one throws, so a
        /// normal return means the id was accepted. Example: after 256, 258 and 259 the state is
        /// SegmentRec; 260 then moves it to ChannelRec, while 257 throws because (SegmentRec,
        /// EndRec) is not in the table.
        /// </summary>
        public void IsTransitionValid(uint id)
        {
            if (CurrentFsmState == State.EndPoint)
            {
                // Nothing may follow the end of the file
                throw new RecordedDataFileInvalidException(FormattableString.Invariant($"At Uhh file end, found {id}"));
            }
            State s;
            switch (id)
            {
                case 256:
                    {
                        s = State.StartRec;
                        break;
                    }
                case 258:
                    {
                        s = State.HistoryRec;
                        break;
                    }
                case 259:
                    {
                        s = State.SegmentRec;
                        break;
                    }
                case 260:
                case 261:
                case 262:
                case 263:
                    {
                        s = State.ChannelRec;
                        break;
                    }
                case 284:
                    {
                        s = State.BatchHeaderRec;
                        break;
                    }
                case 272:
                case 273:
                case 274:
                case 275:
                case 276:
                case 277:
                case 278:
                case 279:
                case 280:
                case 281:
                case 282:
                case 283:
                case 285:
                case 286:
                    {
                        s = State.AnyOtherRec;
                        break;
                    }
                case 257:
                    {
                        s = State.EndRec;
                        break;
                    }
                case 508:
                    {
                        s = State.SampleRec;
                        break;
                    }
                // Any id not listed, such as 0 or 264, fails here before the transition table is
                // consulted.
                default:
                        // Unknown vals
                    throw new RecordedDataFileInvalidException(FormattableString.Invariant($"Unexpected record found: {id}"));
            }

            // Example: a file that puts 259 right after 256 builds (StartRec, SegmentRec), which
            // is absent, and the message reads "Previous was 0x100, found 0x103".
            Tuple<State, State> t = new Tuple<State, State>(CurrentFsmState, s);
            if (!transitions.Contains(t))
            {
                throw new RecordedDataFileInvalidException(FormattableString.Invariant($"Unexpected record found! Previous was 0x{prevId:X}, found 0x{id:X}"));
            }
            // State and previous id are updated together, and only when the check succeeds.
            CurrentFsmState = s;
            prevId = id;
        }
        
        /// <summary>
        /// Returns the machine to its initial state, so the next id must again be 256.
        /// </summary>
        private void ResetState()
        {
            CurrentFsmState = State.EntryPoint;
            prevId = 0;
        }
    }
}
