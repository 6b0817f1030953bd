/*
 * A named setting that XmlUtil.SetSetting writes as a name/value text pair.
 */
using System;

namespace UICore.Code
{
    public interface ISetting
    {
        String Name();

        String TextValue();
    }
}
