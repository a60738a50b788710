/*
 * An exception type with no members of its own.
 */
using System;

namespace ICCapture.Net
{
    public class NoDeviceException : Exception
    {
    }
}
