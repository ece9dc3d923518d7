/*
 * Loads the member-level list from ClientCommon when the view loads and exposes it for binding,
 * raising a change notification whenever it is replaced.
 */
using SimpleMvvmToolkit;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace VeldaVia.Client.Common
{
    public class MemberLevelListViewModel : ViewModelBase<MemberLevelListViewModel>
    {
        private List<MemberLevel> _memberLevelList;
        /// <summary>
        /// 会员级别列表显示
        /// </summary>
        public List<MemberLevel> MemberLevelList
        {
            get { return _memberLevelList; }
            set
            {
                _memberLevelList = value;
                NotifyPropertyChanged(m => m.MemberLevelList);
            }
        }

        /// <summary>
        /// 视图加载事件命令
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                Action action = new Action(() =>
                {
                    // Replaces the whole list in one assignment, so bindings see a single change;
                    // whatever GetMemberLevelList returns, including null, is stored as is.
                    this.MemberLevelList = ClientCommon.GetMemberLevelList();
                });
                return new AsyncRelayCommand(action);
            }
        }
    }
}
