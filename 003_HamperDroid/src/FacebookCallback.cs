/*
 * Adapts the Facebook SDK's callback interface to three C# delegate properties. Each callback
 * copies its delegate into a local and calls it only when one is assigned. OnSuccess also casts
 * the raw Java result to TResult, which fails for a result of any other type.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Xamarin.Facebook;
using System;

namespace Hamper.Droid
{
	public class FacebookCallback <TResult>
		: Java.Lang.Object, IFacebookCallback where TResult : Java.Lang.Object
	{
		public Action HandleCancel { get; set; }
		public Action<FacebookException> HandleError { get; set; }
		public Action<TResult> HandleSuccess { get; set; }

		public void OnCancel ()
		{
			var c = HandleCancel;
			if (c != null)
				c ();
		}

		public void OnError (FacebookException error)
		{
			var c = HandleError;
			if (c != null)
				c (error);
		}

		public void OnSuccess (Java.Lang.Object result)
		{
			var c = HandleSuccess;
			if (c != null)
				c ((TResult)result);
		}
	}
}
