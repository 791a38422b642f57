/*
 * Formats an ItemSetBase into a signature string; the second method also takes an owner Type
 * alongside both flags.
 */
using System;

namespace Annotations
{
    internal interface IMemberFormatter
    {
        string FormatSignature(ItemSetBase itemSet, bool applyFormatting, bool skipFormatting);

        string FormatSignatureForOwner(ItemSetBase itemSet, bool applyFormatting, bool skipFormatting, Type ownerType);
    }
}
