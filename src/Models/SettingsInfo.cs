using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Reflection;

namespace WebAxsW.Models
{
		public class SettingsInfo
		{
				/// <summary>
				/// スライドショーの速度の値の一覧を取得します。
				/// </summary>
				public List<int> SlideShowIntervals
				{
						// No setter, so callers fill this same list instance in place.
						get { return _slideShowIntervals; }
				}
				
				/// <summary>
				/// ファイルサイズ上限値の一覧を取得します。
				/// </summary>
				public List<int> FileSizeLimits
				{
						get { return _fileSizeLimits; }
				}
				
				/// <summary>
				/// タイルアイテム数の上限を取得または設定します。
				/// </summary>
				public int TileItemsLimit { get; set; }
				
				/// <summary>
				/// 著作権表示情報を取得します。
				/// </summary>
				public string Copyright
				{
						get
						{
								// The assembly must carry an AssemblyCopyrightAttribute, because
								// the result is cast and dereferenced without a null check.
								var attribute = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute));
								return attribute.Copyright;
						}
				}
				
				/// <summary>
				/// バージョン情報を取得します。
				/// </summary>
				public string Version
				{
						get
						{
								Assembly asm = Assembly.GetExecutingAssembly();
                
								//-- フォーマットは「アセンブリ名, Version=x.x.x.x, Culture=neutral, PublicKeyToken=null」
								string[] token = asm.FullName.Split(',');
								//-- 文字列「Version=」から文字数分文字列を取り除きます。
								string[] version = token[1].Split('=');
								// token[1] is the Version part with a leading space; after
								// splitting it on '=', element 1 is just the dotted number.
								return version[1];
						}
				}
				
				// スライドショーの速度の値の一覧です。
				private List<int> _slideShowIntervals = new List<int>();

				// ファイルサイズ上限値の一覧です。
				private List<int> _fileSizeLimits = new List<int>();
		}
}
