/*
 * Decides at startup whether the app may run by checking a key packaged with the entry assembly
 * against records fetched over REST. CanRunApp reads the key, ValidateKey looks up its record
 * through GetRemoteKey and CreateRequest, and MinutesToExpire checks the record's expiry. Any
 * exception shows a message box and returns false.
 */
using System.Net;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Logics.Loggers;

namespace Luminar5.Core.CustDev;

public class CustDevBuild : ICustDev
{
	private const string RestApiKey = "YOUR_REST_API_KEY";
	private const string AppId = "YOUR_APP_ID";
	private const string RestApiUrl = "https://parseapi.back4app.com/classes/CustDevRecord";

	private const string CustDevKeyFile = "custdev_key.txt";

	private IDialogCreator _dialogCreator;

	/// <summary>
	/// Evaluated anew on every access, so each use reads the key file from the entry assembly
	/// again; nothing is cached.
	/// </summary>
	private static string CustDevKey => AssemblyExtension.ReadFileFromAssembly(Assembly.GetEntryAssembly(), CustDevKeyFile);

	public CustDevBuild(IDialogCreator dialogCreator)
	{
		_dialogCreator = dialogCreator.OrThrowIfNull(nameof(dialogCreator));
	}

	public bool CanRunApp()
	{
		try
		{
			(bool isValid, string validMessage) result = ValidateKey(CustDevKey);
			bool isValid = result.isValid;
			string validMessage = result.validMessage;
			if (!isValid)
			{
				_dialogCreator.MessageBox.Show(validMessage);
			}
			return isValid;
		}
		catch (Exception ex)
		{
			Log.Error(ex);
			_dialogCreator.MessageBox.Show(CustDevKey + " failed to check");
			return false;
		}
	}

	/// <summary>
	/// The key is trimmed only for the lookup, and messages show it untrimmed. Example: 90 minutes
	/// left gives 90 &gt; 0, so it is valid; expiring exactly now gives 0, so it is expired.
	/// </summary>
	private static (bool isValid, string validMessage) ValidateKey(string custdevKey)
	{
		CustDevRecord remoteKey = GetRemoteKey(custdevKey.Trim());
		if (remoteKey == null)
		{
			return (isValid: false, validMessage: custdevKey + " not found");
		}
		if (MinutesToExpire(remoteKey) > 0.0)
		{
			return (isValid: true, validMessage: custdevKey + " is valid");
		}
		return (isValid: false, validMessage: custdevKey + " expired");
	}

	private static CustDevRecord GetRemoteKey(string custdevKey)
	{
		using HttpWebResponse httpWebResponse = (HttpWebResponse)CreateRequest().GetResponse();
		using Stream stream = httpWebResponse.GetResponseStream();
		using StreamReader streamReader = new StreamReader(stream);
		// Fetches the whole record list and keeps the first record whose Key equals the trimmed
		// key exactly (case-sensitive); null if none match.
		return (from item in JsonSerializer.Deserialize<CustDevDataModel>(streamReader.ReadToEnd()).Results
			where item.Key == custdevKey
			select item).FirstOrDefault();
	}

	/// <summary>
	/// Adds the Parse application id and REST key headers to a request for the records endpoint.
	/// </summary>
	private static WebRequest CreateRequest()
	{
		WebRequest webRequest = System.Net.WebRequest.Create(RestApiUrl);
		webRequest.Headers.Add("X-Parse-Application-Id", AppId);
		webRequest.Headers.Add("X-Parse-REST-API-Key", RestApiKey);
		webRequest.Headers.Add(HttpRequestHeader.ContentType, "application/json");
		return webRequest;
	}

	/// <summary>
	/// Negative once the expiration has passed; measured against the local clock.
	/// </summary>
	private static double MinutesToExpire(CustDevRecord key)
	{
		return (key.ExpirationDate.Iso - DateTime.Now).TotalMinutes;
	}
}
