/*
 * Wraps one of four ways of naming an admin command (a command string, a delegate, an
 * AdminCommandMethod or a MethodInfo) and lets callers resolve it to reflection data or compare it
 * with an AdminCommandMethod. Each constructor sets one backing field. Each method checks the
 * fields in a fixed order, so the first non-null one decides the result.
 */
using System;
using System.Reflection;

namespace Belmeto.Diagnostics
{
    public class AdminCommandAction
    {
        private readonly Action _action;

        private readonly AdminCommandMethod _command;

        private readonly string _commandString;

        private readonly MethodInfo _methodInfo;


        public AdminCommandAction(string command)
        {
            _commandString = command;
        }

        public AdminCommandAction(Action action)
        {
            _action = action;
        }

        public AdminCommandAction(AdminCommandMethod command)
        {
            _command = command;
        }

        internal AdminCommandAction(MethodInfo methodInfo)
        {
            _methodInfo = methodInfo;
        }


        /// <summary>
        /// The delegate, when built from one.
        /// </summary>
        internal Action Action => _action;

        /// <summary>
        /// A string-built action yields null, since only the other three sources carry reflection
        /// data.
        /// </summary>
        public MethodInfo GetMethodInfo()
        {
            if (_action != null)
                return _action.Method;
            if (_command != null)
                return _command.MethodInfo;
            if (_methodInfo != null)
                return _methodInfo;
            return null;
        }

        /// <summary>
        /// A string-built action matches on the attribute's Command text, e.g. "restart" equals a
        /// method whose Options.Command is "restart". The delegate and MethodInfo cases compare
        /// methods, and a wrapped AdminCommandMethod matches only the same instance.
        /// </summary>
        public bool IsEqual(AdminCommandMethod command)
        {
            if (_commandString != null)
                return _commandString.Equals(command?.Options.Command);
            if (_action != null)
                return _action.Method == command.MethodInfo;
            if (_command != null)
                return _command == command;
            return _methodInfo != null && _methodInfo == command.MethodInfo;
        }

        public override string ToString()
        {
            if (_commandString != null)
                return _commandString;
            if (_action != null) 
                return _action.ToString();
            if (_methodInfo != null)
                return _methodInfo.ToString();
            // Falls back from the command text to the description, then to the wrapped object's
            // own string when neither is set.
            return _command != null ? _command.Options.Command ?? _command.Options.Description ?? _command.ToString() : base.ToString();
        }
    }
}
