/*
 * Exposes methods to page script through CefSharp, each taking a JavaScript callback that later
 * receives a single APIResult. Every method first checks the callback with CanExecuteCallback,
 * then does its work in the delegate handed to RunAsync, calls the callback once and disposes it.
 * Most methods pass param unchanged to HttpHelper.aPIResultCall<string>, so the page's string
 * alone decides which request is made. The five similar-QA methods also drop a param that
 * IsInvalidParam flags. The greeting, intelligent-info and save-settings methods instead call
 * services on MyInstance and wrap what those return in an APIResult with isSuccess set to true.
 */
using CefSharp;
using LandaTix.Code.Common;
using MiChat.BLL;
using MiChat.Model.API;
using LandaTix.Code.Instance;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
	public partial class JSMain
	{
		/// <summary>
		/// Adds a QA type. Like most methods below, it forwards the page's param to aPIResultCall
		/// and hands the resulting APIResult back through the callback.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotAddQAType(IJavascriptCallback callback, string param)
		{
			// The null test comes first, so CanExecuteCallback never receives null. If the flag is
			// true, nothing runs and the page's callback is never invoked.
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				// The request and the reply both happen inside the delegate given to RunAsync,
				// which captures callback and param.
				this.RunAsync(delegate
				{
					HttpHelper httpHelper = new HttpHelper();
					// param is not checked or rewritten here. Whatever APIResult aPIResultCall
					// builds, including its isSuccess value, is sent to the page as is.
					APIResult<string> apiresult = httpHelper.aPIResultCall<string>(param);
					callback.ExecuteAsync(new object[]
					{
						apiresult
					});
					// Dispose comes right after ExecuteAsync, so each callback object delivers one
					// reply and is then released.
					callback.Dispose();
				});
			}
		}

		/// <summary>
		/// Updates a QA type, with the same flow as robotAddQAType: callback check, then
		/// aPIResultCall(param) on RunAsync, then one reply and Dispose.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotUpdateQAType(IJavascriptCallback callback, string param)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				this.RunAsync(delegate
				{
					HttpHelper httpHelper = new HttpHelper();
					APIResult<string> apiresult = httpHelper.aPIResultCall<string>(param);
					callback.ExecuteAsync(new object[]
					{
						apiresult
					});
					callback.Dispose();
				});
			}
		}

		/// <summary>
		/// Deletes a QA type, with the same flow as robotAddQAType.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotDelQAType(IJavascriptCallback callback, string param)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				this.RunAsync(delegate
				{
					HttpHelper httpHelper = new HttpHelper();
					APIResult<string> apiresult = httpHelper.aPIResultCall<string>(param);
					callback.ExecuteAsync(new object[]
					{
						apiresult
					});
					callback.Dispose();
				});
			}
		}

		/// <summary>
		/// Adds a QA entry, with the same flow as robotAddQAType.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotAddQA(IJavascriptCallback callback, string param)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				this.RunAsync(delegate
				{
					HttpHelper httpHelper = new HttpHelper();
					APIResult<string> apiresult = httpHelper.aPIResultCall<string>(param);
					callback.ExecuteAsync(new object[]
					{
						apiresult
					});
					callback.Dispose();
				});
			}
		}

		/// <summary>
		/// Updates a QA entry, with the same flow as robotAddQAType.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotUpdateQA(IJavascriptCallback callback, string param)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				this.RunAsync(delegate
				{
					HttpHelper httpHelper = new HttpHelper();
					APIResult<string> apiresult = httpHelper.aPIResultCall<string>(param);
					callback.ExecuteAsync(new object[]
					{
						apiresult
					});
					callback.Dispose();
				});
			}
		}

		/// <summary>
		/// Updates a QA entry's status, with the same flow as robotAddQAType.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotUpdateQAStatus(IJavascriptCallback callback, string param)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				this.RunAsync(delegate
				{
					HttpHelper httpHelper = new HttpHelper();
					APIResult<string> apiresult = httpHelper.aPIResultCall<string>(param);
					callback.ExecuteAsync(new object[]
					{
						apiresult
					});
					callback.Dispose();
				});
			}
		}

		/// <summary>
		/// Deletes a QA entry, with the same flow as robotAddQAType.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotDelQA(IJavascriptCallback callback, string param)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				this.RunAsync(delegate
				{
					HttpHelper httpHelper = new HttpHelper();
					APIResult<string> apiresult = httpHelper.aPIResultCall<string>(param);
					callback.ExecuteAsync(new object[]
					{
						apiresult
					});
					callback.Dispose();
				});
			}
		}

		/// <summary>
		/// Runs an init request with the same flow as robotAddQAType; the page supplies the full
		/// param.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotManyInit(IJavascriptCallback callback, string param)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				this.RunAsync(delegate
				{
					HttpHelper httpHelper = new HttpHelper();
					APIResult<string> apiresult = httpHelper.aPIResultCall<string>(param);
					callback.ExecuteAsync(new object[]
					{
						apiresult
					});
					callback.Dispose();
				});
			}
		}

		/// <summary>
		/// Takes no param, because its input comes from the current session instead of the page.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotGreetInit(IJavascriptCallback callback)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				this.RunAsync(delegate
				{
					RobotCategoryLogicService instance = MyInstance.RobotCategoryLogicService;
					// The current user's ID string is the only value passed to aPIResultGreetInit.
					string currentUserIDStr = MyInstance.Context.GetCurrentUserIDStr();
					string data = instance.aPIResultGreetInit(currentUserIDStr);
					// isSuccess is set to true no matter what the service returned. The string
					// goes into data, whereas the HTTP methods get the whole APIResult from
					// aPIResultCall.
					APIResult<string> obj = new APIResult<string>
					{
						isSuccess = true,
						data = data
					};
					callback.ExecuteAsync(new object[]
					{
						obj
					});
					callback.Dispose();
				});
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotBasisInit(IJavascriptCallback callback)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				this.RunAsync(delegate
				{
					HttpHelper httpHelper = new HttpHelper();
					// The request string is built here from "basisinit" with the arguments true
					// and null, so the page cannot pick it.
					APIResult<string> apiresult = httpHelper.aPIResultCall<string>(MyInstance.Context.GetServerLocalMethodUrlBase("basisinit", true, null));
					callback.ExecuteAsync(new object[]
					{
						apiresult
					});
					callback.Dispose();
				});
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotIntelligentInit(IJavascriptCallback callback)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				this.RunAsync(delegate
				{
					// The reply is an APIResult<DBSessionAPI>, so the page receives a DBSessionAPI
					// object in data rather than a string.
					DBSessionAPI intelligentInfo = MyInstance.RottoConsultationDBSettingLogicService.GetIntelligentInfo();
					APIResult<DBSessionAPI> obj = new APIResult<DBSessionAPI>
					{
						isSuccess = true,
						data = intelligentInfo
					};
					callback.ExecuteAsync(new object[]
					{
						obj
					});
					callback.Dispose();
				});
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void saveIntelligentSettingsWithCallback(IJavascriptCallback callback, string jsarray)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				this.RunAsync(delegate
				{
					// jsarray is passed straight to SaveSettings. Its bool result becomes data,
					// while isSuccess stays true even when that bool is false, so the page must
					// read data to learn whether saving worked.
					bool data = MyInstance.RottoConsultationDBSettingLogicService.SaveSettings(jsarray);
					APIResult<bool> obj = new APIResult<bool>
					{
						isSuccess = true,
						data = data
					};
					callback.ExecuteAsync(new object[]
					{
						obj
					});
					callback.Dispose();
				});
			}
		}

		/// <summary>
		/// Fetches similar QA entries. It differs from the plain forwarding methods only in its
		/// extra IsInvalidParam check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotGetSimilarQA(IJavascriptCallback callback, string param)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				// This check runs only after the callback has passed. When param is judged
				// invalid, the method returns without calling back and without disposing the
				// callback.
				bool flag2 = this.IsInvalidParam(param);
				if (!flag2)
				{
					this.RunAsync(delegate
					{
						HttpHelper httpHelper = new HttpHelper();
						APIResult<string> apiresult = httpHelper.aPIResultCall<string>(param);
						callback.ExecuteAsync(new object[]
						{
							apiresult
						});
						callback.Dispose();
					});
				}
			}
		}

		/// <summary>
		/// Batch-updates similar QA entries, with the same callback and IsInvalidParam checks as
		/// robotGetSimilarQA.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotBatchUpdateSimilarQA(IJavascriptCallback callback, string param)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				bool flag2 = this.IsInvalidParam(param);
				if (!flag2)
				{
					this.RunAsync(delegate
					{
						HttpHelper httpHelper = new HttpHelper();
						APIResult<string> apiresult = httpHelper.aPIResultCall<string>(param);
						callback.ExecuteAsync(new object[]
						{
							apiresult
						});
						callback.Dispose();
					});
				}
			}
		}

		/// <summary>
		/// Same guarded flow as robotGetSimilarQA: an invalid param yields no reply.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotSimilarPassQuickly(IJavascriptCallback callback, string param)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				bool flag2 = this.IsInvalidParam(param);
				if (!flag2)
				{
					this.RunAsync(delegate
					{
						HttpHelper httpHelper = new HttpHelper();
						APIResult<string> apiresult = httpHelper.aPIResultCall<string>(param);
						callback.ExecuteAsync(new object[]
						{
							apiresult
						});
						callback.Dispose();
					});
				}
			}
		}

		/// <summary>
		/// Same guarded flow as robotGetSimilarQA, forwarding param unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotSimilarToAnswer(IJavascriptCallback callback, string param)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				bool flag2 = this.IsInvalidParam(param);
				if (!flag2)
				{
					this.RunAsync(delegate
					{
						HttpHelper httpHelper = new HttpHelper();
						APIResult<string> apiresult = httpHelper.aPIResultCall<string>(param);
						callback.ExecuteAsync(new object[]
						{
							apiresult
						});
						callback.Dispose();
					});
				}
			}
		}

		/// <summary>
		/// Same guarded flow as robotGetSimilarQA; the reply is exactly what aPIResultCall returns.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void robotIngnoreToAnswer(IJavascriptCallback callback, string param)
		{
			bool flag = callback == null || !this.CanExecuteCallback(callback);
			if (!flag)
			{
				bool flag2 = this.IsInvalidParam(param);
				if (!flag2)
				{
					this.RunAsync(delegate
					{
						HttpHelper httpHelper = new HttpHelper();
						APIResult<string> apiresult = httpHelper.aPIResultCall<string>(param);
						callback.ExecuteAsync(new object[]
						{
							apiresult
						});
						callback.Dispose();
					});
				}
			}
		}
	}
}
