/*
 * Lists two registration kinds, XEP0077 and MUCRoom, for the register IQ code to choose between.
 */
using System.Security.Cryptography;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Register
{
    public enum RegType { XEP0077, MUCRoom }
}
