/*
 * Provides the app's Android services: keeping the screen on, sharing, mail, opening URLs, loading
 * and toast dialogs, and Google Play in-app billing. Window and billing members reach the current
 * activity by casting Forms.Context to MainActivity on every use, and dialogs are resolved through
 * XLabs on each call. The billing members share the connection that Connect stores on the
 * activity, so BuyPremium and RestorePurchases need Connect to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.InAppBilling;
using XLabs.Ioc;

namespace Bodyweight.Droid
{
    public class NativeControllers : INativeControllers
    {
        const string PublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        /// <summary>
        /// Prepended to the caller's product id to form the store SKU, so id "abc" is queried as
        /// "bodyweight_workout_abc".
        /// </summary>
        const string ProductPrefix = "bodyweight_workout_";

        static MainActivity Activity
        {
            get { return (MainActivity)Forms.Context; }
        }

        static IUserDialogs Dialogs
        {
            get { return Resolver.Resolve<IUserDialogs>(); }
        }

        public void EnablePreventSleep()
        {
            Activity.Window.AddFlags(WindowManagerFlags.KeepScreenOn);
        }

        public void DisablePreventSleep()
        {
            Activity.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
        }

        public void Share(string text)
        {
            var intent = new Intent(Intent.ActionSend).PutExtra(Intent.ExtraText, text);
            intent.SetType("text/plain");
            Activity.StartActivity(Intent.CreateChooser(intent, "Share"));
        }

        public void ShowLoading(string text)
        {
            Dialogs.ShowLoading(text);
        }

        public void DismissLoading()
        {
            Dialogs.HideLoading();
        }

        public void ShowToast(string text)
        {
            Dialogs.Toast(text);
        }

        /// <summary>
        /// Queries the inventory for that one SKU and returns the first match; First throws
        /// InvalidOperationException when nothing comes back.
        /// </summary>
        static async Task<Product> GetProduct(string productId)
        {
            var products = await Activity.ServiceConnection.BillingHandler.QueryInventoryAsync(new List<string> { ProductPrefix + productId }, ItemType.Product);
            return products.First();
        }

        public async Task<KeyValuePair<string, string>> Connect(string productId)
        {
            // Each call replaces any earlier connection on the activity, and OnConnected is
            // attached before Connect so a connection that completes at once still completes the
            // task.
            Activity.ServiceConnection = new InAppBillingServiceConnection(Activity, PublicKey);
            var connected = new TaskCompletionSource<bool>();
            Activity.ServiceConnection.OnConnected += () => connected.TrySetResult(true);
            Activity.ServiceConnection.Connect();
            await connected.Task;
            var product = await GetProduct(productId);
            return new KeyValuePair<string, string>(product.ProductId, product.Price);
        }

        public async Task BuyPremium(string productId)
        {
            var handler = Activity.ServiceConnection.BillingHandler;
            var bought = new TaskCompletionSource<bool>();
            // Both handlers complete the same task, so the await either returns after the purchase
            // or throws with the SKU in the message; the Try variants ignore whichever outcome
            // arrives second.
            handler.OnProductPurchased += (response, purchase, data, signature) => bought.TrySetResult(true);
            handler.OnProductPurchasedError += (response, sku) => bought.TrySetException(new Exception("Could not buy " + sku));
            handler.BuyProduct(await GetProduct(productId));
            await bought.Task;
        }

        public async Task RestorePurchases(Func<string, Task> onPurchase)
        {
            foreach (var purchase in Activity.ServiceConnection.BillingHandler.GetPurchases(ItemType.Product))
            {
                await onPurchase(purchase.ProductId);
            }
        }

        public Task Disconnect()
        {
            // The null-conditional call makes this a no-op when Connect never ran.
            Activity.ServiceConnection?.Disconnect();
            return Task.CompletedTask;
        }

        public void SendMail(string subject, string body)
        {
            // Subject and body are percent-escaped so spaces, newlines and ampersands survive in
            // the mailto query; no recipient is set.
            Device.OpenUri(new Uri("mailto:?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body)));
        }

        public void ShowVideo(string url)
        {
            Device.OpenUri(new Uri(url));
        }
    }
}
