/*
 * Event arguments exposing a settable list of object search results, which is null until assigned.
 */
using BelveNex.Messages.WCF;
using System;
using System.Collections.Generic;

namespace BelveNex.SMC.GUI
{
    public class SearchResultsEventArgs : EventArgs
    {
        public List<ObjectSearchResult> List { get; set; }
    }
   
}
