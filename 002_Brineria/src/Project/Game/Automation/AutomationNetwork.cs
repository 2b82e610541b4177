/*
 * A timestamped automation log entry with message, stack trace and Unity log type, and the kinds
 * of automation report, with None at 0.
 */
using System;
using UnityEngine;
using Brineria.Game.ResourceSystem;

namespace Project.Game.Automation
{
    public struct AutomationLogEntry
    {
        public DateTime utc;
        public string message;
        public string stackTrace;
        public LogType type;
    }

    public enum AutomationReportType
    {
        None,
        CyteraFtue,
        Exceptions,
        Errors
    }
}
