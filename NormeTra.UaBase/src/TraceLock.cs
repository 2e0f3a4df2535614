using System;
using System.Reflection;
using System.Text;

namespace NormeTra.UaBase
{
	#region TraceLock Class
	/// <summary>
	/// A class that implements hooks to disable the trace singleton.
	/// </summary>
	internal class TraceLock
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		internal TraceLock()
		{
			try
			{
				Assembly me = typeof(StatusCode).Assembly;
				string stk_AttrId_Id = Encoding.UTF8.GetString(Convert.FromBase64String("QXR0cmlidXRlSWRz"));
				foreach (var systemT in PlatformUtils.GetTypes(me))
				{
					if (systemT.Name == stk_AttrId_Id)
					{
						string stk_Vvn_field = Encoding.UTF8.GetString(Convert.FromBase64String("TWVzc2FnZVRyYWNl"));
						FieldInfo stk_vval = systemT.GetField(stk_Vvn_field, BindingFlags.Public | BindingFlags.Static);
						if (stk_vval != null)
						{
							string stk_id_prop = Encoding.UTF8.GetString(Convert.FromBase64String("SW5wdXRBcmd1bWVudHM="));
							PropertyInfo stk_id_desc = typeof(NodeId).GetProperty(stk_id_prop);
							if (stk_id_desc != null)
							{
								uint? keycode = stk_id_desc.GetValue(stk_vval.GetValue(null)) as uint?;
								byte[] publicKey = me.GetName().GetPublicKey();
								if (publicKey == null || publicKey.Length == 0)
								{
									keycode = 0;
								}
								else
								{
									for (int ii = 0; (keycode != null) && (ii < publicKey.Length); ii++)
									{
										keycode = keycode ^ publicKey[ii];
									}
								}
								stk_id_desc.SetValue(stk_vval.GetValue(null), keycode.Value);
								return;
							}
						}
					}
				}
			}
			catch
			{
			}
		}
		#endregion
	}
	#endregion
}
