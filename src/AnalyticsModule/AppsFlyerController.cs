using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace AnalyticsModule
{
// Builds the AppsFlyer events mirrored from DevToDevController: the tutorial steps and the
// purchases. There is no AppsFlyer SDK in this build, so each event is logged.
public class AppsFlyerController : MonoBehaviour
{
    internal void LogTutorial(int step)
    {
        var values = new Dictionary<string, string>();
        values["af_success"] = "true";
        values["af_tutorial_id"] = step.ToString();
        SendEvent("af_tutorial_completion", values);
    }

    // type tells the purchase source apart: IAP, Offer or Minibank.
    internal void LogIAP(string purchaseId, decimal price, string currency, string type)
    {
        var values = new Dictionary<string, string>();
        values["af_revenue"] = price.ToString(CultureInfo.InvariantCulture);
        values["af_currency"] = currency;
        values["af_content_id"] = purchaseId;
        values["af_content_type"] = type;
        SendEvent("af_purchase", values);
    }

    void SendEvent(string eventName, Dictionary<string, string> values)
    {
        Debug.Log("AppsFlyer: " + eventName + " {" + string.Join(", ", values.Select(v => v.Key + "=" + v.Value)) + "}");
    }
}
}
