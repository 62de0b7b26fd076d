/*
 * Options dialog. Three toggles mirror the sound, highlight and magnifier settings in DataSetting.
 * Buttons forward to purchases, rating, feedback, the guide or other dialogs. Rate, Contact and
 * PayFor7Days call static methods on an Android Java class, so they need the Android player.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIOption : UIDialog
{
	public Toggle ToggleSound;

	public Toggle ToggleHighlight;

	public Toggle ToggleMagnifier;

	private void Start()
	{
		if (this.ToggleSound != null)
		{
			// The listener is added before isOn is set, so loading a stored value that differs
			// from the toggle's current state also calls the setter with that same value.
			this.ToggleSound.onValueChanged.AddListener(delegate(bool isOn)
			{
				this.ClickToggleSound(isOn);
			});
			this.ToggleSound.isOn = Singleton<DataSetting>.Instance.GetGameSound();
		}
		if (this.ToggleHighlight != null)
		{
			this.ToggleHighlight.onValueChanged.AddListener(delegate(bool isOn)
			{
				this.ClickToggleHighlight(isOn);
			});
			this.ToggleHighlight.isOn = Singleton<DataSetting>.Instance.GetHighlight();
		}
		if (this.ToggleMagnifier != null)
		{
			this.ToggleMagnifier.onValueChanged.AddListener(delegate(bool isOn)
			{
				this.ClickToggleMagnifier(isOn);
			});
			this.ToggleMagnifier.isOn = Singleton<DataSetting>.Instance.GetMagnifier();
		}
	}

	protected override void BeforeShow()
	{
		base.BeforeShow();
	}

	public void ClickToggleSound(bool isOn)
	{
		Singleton<DataSetting>.Instance.SetGameSound(isOn);
	}

	public void ClickToggleHighlight(bool isOn)
	{
		Singleton<DataSetting>.Instance.SetHighlight(isOn);
	}

	public void ClickToggleMagnifier(bool isOn)
	{
		Singleton<DataSetting>.Instance.SetMagnifier(isOn);
	}

	public void PayFor7Days()
	{
		// Calls a static method of the Java class; the using block disposes the Java class
		// reference afterwards.
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.dallerix.draw.PixelColor3D.util.CommunicateWithRemote"))
		{
			androidJavaClass.CallStatic("payFor7Days", new object[0]);
		}
	}

	public void RestorePurchases()
	{
		Singleton<IAPManager>.Instance.RestorePurchases();
	}

	public void Rate()
	{
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.dallerix.draw.PixelColor3D.util.CommunicateWithRemote"))
		{
			androidJavaClass.CallStatic("showRate", new object[0]);
		}
	}

	public void Contact()
	{
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.dallerix.draw.PixelColor3D.util.CommunicateWithRemote"))
		{
			androidJavaClass.CallStatic("feedback", new object[0]);
		}
	}

	public void HowToPlay()
	{
		UIControl.gUIControl.ShowGuide(null);
	}

	private string MyEscapeURL(string url)
	{
		// Escapes the string and writes spaces as %20 instead of plus signs.
		return WWW.EscapeURL(url).Replace("+", "%20");
	}

	public void ShowLibrary()
	{
		base.JumpTo(UIControl.gUIControl.uiLibrary);
	}

	public void ShowMyWorks()
	{
		base.JumpTo(UIControl.gUIControl.uiMyWorks);
	}

	public void ShowImport()
	{
		base.JumpTo(UIControl.gUIControl.uiImport);
	}

	public override void DoClose()
	{
	}
}
