/*
 * Gives view models a PropertyChanged event, with helpers that raise it for one or several
 * property names. A debug-only check confirms that a name matches a public property of the runtime
 * type.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace WebAxsW.ViewModels
{
		/// <summary>
		/// すべてのView Modelの基本型を提供します。
		/// </summary>
		/// <remarks>
		/// <para>INotifyPropertyChanged インターフェイスを実装した追加オブジェクト、コレクションなども、
		/// ViewModelBase クラスから派生することができます。</para>
		/// </remarks>
		[DataContract]
		public abstract class ViewModelBase : INotifyPropertyChanged
		{
				/// <summary>
				/// プロパティ値が変更されるときに発生します。
				/// </summary>
				public event PropertyChangedEventHandler PropertyChanged;

				/// <summary>
				/// ViewModelBase クラスのインスタンスを初期化します。
				/// </summary>
				protected ViewModelBase()
				{
				}

				/// <summary>
				/// PropertyChanged イベントを発生させます。
				/// </summary>
				/// <param name="propertyName">変更されたプロパティの名前</param>
				protected virtual void OnPropertyChanged(string propertyName)
				{
						// Copying the handler to a local means that a handler removed on another
						// thread between the null check and the call cannot cause a null
						// reference.
						PropertyChangedEventHandler eh = PropertyChanged;
						if (eh != null) {
								PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
								eh(this, e);
						}
				}
				
				/// <summary>
				/// PropertyChanged イベントを発生させます。
				/// </summary>
				/// <param name="propertyNames">変更されたプロパティの名前</param>
				protected virtual void OnPropertyChanged(params string[] propertyNames)
				{
						// Each name fires its own event in array order, and an empty array fires
						// none. A single string argument resolves to the string overload, so this
						// call does not recurse.
						foreach (string name in propertyNames) {
								OnPropertyChanged(name);
						}
				}
	
				/// <summary>
				/// プロパティ名が有効であることを確認します。
				/// </summary>
				/// <param name="propertyName">プロパティ名</param>
				[DebuggerStepThrough]
				[Conditional("DEBUG")]
				private void VerifyPropertyName(string propertyName)
				{
						PropertyInfo[] properties = GetType().GetProperties();
						var items = (from p in properties where p.Name == propertyName select p);
						// More than one property with that name makes SingleOrDefault throw
						// instead of returning null.
						var item = items.SingleOrDefault();
						if (item == null) {
								string message = "Invalid property name: " + propertyName;
								throw new ArgumentException(message);
						}
				}
		}
}
