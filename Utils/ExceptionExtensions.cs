/*
 * Builds a one-line message chain from a tree of exceptions, depth first, with each entry written
 * as the type name and the message.
 */
using System;
using System.Collections.Generic;

namespace Minotor.Boundary.Utils
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The messages of the exception and all its inner exceptions (every branch of an
        /// <see cref="AggregateException"/>), joined.
        /// </summary>
        public static string FlattenMessages(this Exception exception)
        {
            // Null gives an empty string instead of throwing.
            if (exception == null)
                return string.Empty;

            var messages = new List<string>();
            Collect(exception, messages);
            return string.Join(" --> ", messages);
        }

        private static void Collect(Exception exception, List<string> messages)
        {
            // An aggregate adds only its flattened inner exceptions, not its own message. For
            // example, an AggregateException of A and B, where B has inner C, gives "A: … --> B: …
            // --> C: …".
            if (exception is AggregateException aggregate)
            {
                foreach (var inner in aggregate.Flatten().InnerExceptions)
                    Collect(inner, messages);
                return;
            }

            messages.Add($"{exception.GetType().Name}: {exception.Message}");
            if (exception.InnerException != null)
                Collect(exception.InnerException, messages);
        }
    }
}
