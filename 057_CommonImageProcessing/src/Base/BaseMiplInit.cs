/*
 * Relays a process-wide notification through a static event; handlers attach without needing an
 * instance.
 */
using System;

namespace Common.ImageProcessing.Base
{
    public class BaseMiplInit : IMiplInit
    {
        public static event Action MLFrameworkChanged;

        public static void RaiseMLFrameworkChanged()
        {
            if (MLFrameworkChanged != null) MLFrameworkChanged();
        }
    }
}
