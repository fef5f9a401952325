/*
 * Carries navigation details: a name, the target and app bar types, a parameter and an optional
 * back action. With the parameterless constructor every field stays null until assigned.
 */
using System;

namespace ZalteTec.Models.Message
{
    class NavigatedMsg
    {
        internal string Name;
        internal Type TargetType;
        internal Object Parameter;
        internal Action BackAction;
        internal Type AppBarType;
        public NavigatedMsg(string Name, Type TargetType, Type AppBarType,Object Parameter, Action BackAction = null)
        {
            this.Name = Name;
            this.TargetType = TargetType;
            this.AppBarType = AppBarType;
            this.Parameter = Parameter;
            this.BackAction = BackAction;
        }

        public NavigatedMsg()
        {
        }
    }
}
