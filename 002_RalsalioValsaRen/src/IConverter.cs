/*
 * Declares a two-way conversion between two types: Convert and ReverseConvert.
 */
using System;

namespace Ralsalio.ValsaRen
{
    internal interface IConverter<From, To>
    {
        To Convert(From from);

        From ReverseConvert(To to);
    }
}
