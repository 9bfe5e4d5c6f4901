/*
 * Works like LogicErrorsSet: a list seeded with one Ok entry, errors appended in order, and read
 * properties that ignore entries equal to LogicError.Ok. It has no implicit conversions. Its
 * sequence constructor skips a null sequence and adds entries one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JetBrains.Annotations;
using Cyvatra.Libraries.CSharp.Server.Errors.Models;


namespace Cyvatra.Libraries.CSharp.Server.Errors.Old
{
    [Obsolete("This is obsolete class. Use `LogicErrorsSet` instead.")]
    [PublicAPI]
    public sealed class LogicErrorContainer
    {
        private readonly List<LogicError> _errors;


        public LogicErrorContainer()
        {
            _errors = new List<LogicError>();


            Add(LogicError.Ok);
        }


        public LogicErrorContainer(params LogicError[] errors) : this(errors.AsEnumerable()) {}


        public LogicErrorContainer(IEnumerable<LogicError>? errors) : this()
        {
            if (errors == null) return;


            foreach (LogicError error in errors) Add(error);
        }


        public bool        IsOk        => _errors.All(e => LogicError.Ok == e);
        public bool        HasErrors   => _errors.Any(e => LogicError.Ok != e);
        /// <summary>
        /// Returns the earliest non-Ok entry, or a fresh Ok when only Ok entries exist.
        /// </summary>
        public LogicError  TopError    => _errors.FirstOrDefault(e => LogicError.Ok != e) ?? LogicError.Ok;
        public LogicError[]  Errors     => _errors.Where(e => LogicError.Ok != e).ToArray();


        public void Add(params LogicError[] errors) => Add(errors.AsEnumerable());


        public void Add(IEnumerable<LogicError>? errors)
        {
            if (errors == null) return;

            foreach (LogicError error in errors) _errors.Add(error);
        }


        public void Add(LogicError error, IdContainer? id) => Add(new LogicError(error, id));


        /// <summary>
        /// Builds a new container on each access, so ResultWithErrors instances made from it do not
        /// share errors with one another.
        /// </summary>
        public static LogicErrorContainer Ok => new(LogicError.Ok);


        /// <summary>
        /// Mutates and returns the left operand rather than making a new container.
        /// </summary>
        public static LogicErrorContainer operator +(LogicErrorContainer container, LogicError error)
        {
            container.Add(error);
            return container;
        }
    }
}
