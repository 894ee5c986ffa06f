/*
 * Defines the payloads of a message sync: a success payload with chat, general and notice message
 * lists plus the last sequence ids, a work result pairing those lists with code and error text, an
 * error payload, and the two handler delegates.
 */
using LandaTix.Code.Models.Message;
using System.Collections.Generic;

namespace LandaTix.Code
{
    public class SynchDataSuccessEventArgs
    {
        public List<MessageModel> ChatList { get; set; }

        public List<MessageModel> GeneralList { get; set; }

        public List<MessageModel> NoticeList { get; set; }

        /// <summary>
        /// The highest chat, general and notice sequence ids received, as "c,j,n".
        /// </summary>
        public string ResultSeqID { get; set; }

        public SynchDataSuccessEventArgs()
        {

        }

    }

    /// <summary>
    /// Neither constructor here sets the three lists, so they stay null until assigned.
    /// </summary>
    public class DoWorkCompletedResult
    {
        public string code { get; set; }

        public string error { get; set; }

        public string errormsg { get; set; }

        public List<MessageModel> ChatList { get; set; }

        public List<MessageModel> GeneralList { get; set; }

        public List<MessageModel> NoticeList { get; set; }

        public DoWorkCompletedResult()
        {
        }
    }

    public class SynchDataErrorEventArgs
    {
        /// <summary>
        /// Starts as an empty string rather than null, so handlers can read it without a null
        /// check.
        /// </summary>
        public string Error;

        public SynchDataErrorEventArgs() { Error = string.Empty; }
    }

    public delegate void OnSynchDataSuccessHandler(object sender, SynchDataSuccessEventArgs e);

    public delegate void OnSynchDataErrorHandler(object sender, SynchDataErrorEventArgs e);
}
