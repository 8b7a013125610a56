/*
 * Joins the messages down the InnerException chain, outermost first, one per line; an outer "A"
 * over an inner "B" gives two lines, "A" then "B".
 */
using System;
using System.Text;

namespace RalraVan.Gestion.Core.Extensions
{
    public static class ExceptionExtensions
    {
        public static string MessageRecurse(this Exception ex)
            => ex.MessageRecurse(new StringBuilder()).ToString();

        public static StringBuilder MessageRecurse(this Exception ex, StringBuilder stringBuilder)
        {
            stringBuilder.AppendLine(ex.Message ?? "");
            return (ex.InnerException != null) 
                ? MessageRecurse(ex.InnerException, stringBuilder) 
                : stringBuilder;
        }
    }
}
