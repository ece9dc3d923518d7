// Stand-in for SimpleMvvmToolkit's ViewModelBase<TViewModel>: raises PropertyChanged for the property
// that an expression such as x => x.User names.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace SimpleMvvmToolkit
{
    public abstract class ViewModelBase<TViewModel> : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged<TResult>(Expression<Func<TViewModel, TResult>> property)
        {
            var member = (MemberExpression)property.Body;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(member.Member.Name));
        }
    }
}
