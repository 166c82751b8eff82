/*
 * Packets expose an array of string maps holding the language elements to translate.
 */
using System.Collections.Generic;

namespace Raldatro.DrareTro.Base
{
    public interface ITranslatablePacket
    {
        Dictionary<string, string>[] LanguageElementsToTranslate();
    }
}
