/*
 * Shows candidate profiles in two ways: ProfileAdapter fills list rows from a list of NgProfile,
 * and ProfileActivity shows one profile in full. The activity reads the id from the static
 * Tools.nowProfileID, queries DataTools.ProfileTable and stores the result in Tools.thisProfile,
 * which getImage later reads. The photo comes from a cache folder under the public Pictures
 * directory when a file of that name exists. Otherwise it is downloaded from Azure blob storage,
 * shown, and written to that folder. Write-storage permission must be granted before getImage
 * runs, either at once or after OnRequestPermissionsResult with request code 1.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Net;
using System.Collections.Generic;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.Design.Widget;
using Android.Content.Res;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System.IO;
using System.Threading;
using Java.IO;
using MelsaVex.Model;
using Environment = Android.OS.Environment;
using Uri = Android.Net.Uri;
using File = Java.IO.File;

namespace MelsaVex
{
    /// <summary>
    /// Callers change rows through Add, Clear and Remove, which call NotifyDataSetChanged so the
    /// list redraws. Editing the public items list directly does not notify the view.
    /// </summary>
    public class ProfileAdapter : BaseAdapter<NgProfile>
    {
        Activity context;

        /// <summary>
        /// Every row inflates this layout, so it must contain lblName, lblState, lblOffice,
        /// lblParty and imageViewProfile.
        /// </summary>
        int layoutResourceId;
        public List<NgProfile> items = new List<NgProfile>();
        Tools tool = new Tools();
        public ProfileAdapter(Activity context, int layoutResourceId)
            : base()
        {
            this.context = context;
            this.layoutResourceId = layoutResourceId;
        }
        /// <summary>
        /// The id is just the position, so a row's id changes when an item before it is removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override NgProfile this[int position]
        {
            get { return items[position]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }
        /// <summary>
        /// Inflates a row only when convertView is null, so a recycled row keeps nothing from its
        /// old item: every label and the image are set again below.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            NgProfile item = items[position];
            View view = convertView;
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(layoutResourceId, parent, false);

            string officeTitle = item.OfficeName;

            // Used only in the StateHouse title: State "Lagos" gives "Lagos State", while "FCT"
            // stays "FCT".
            string state = item.State == "FCT" ? "FCT" : item.State + " State";

            // The VP and Deputy tests must come before the plain President and Governor tests, or
            // those would catch them first. For example, Office "Senate" with OfficeName "Lagos
            // East" gives "Lagos East Senatorial Candidate". An unmatched Office leaves OfficeName
            // as the title.
            if (item.Office == "President" && item.OfficeName == "VP")
            {
                officeTitle = "Vice Presidential Candidate";
            }
            else if (item.Office == "President")
            {
                officeTitle = "Presidential Candidate";
            }
            else if (item.Office == "Governor" && item.OfficeName == "Deputy")
            {
                officeTitle = "Deputy Gubernatorial Candidate";
            }
            else if (item.Office == "Governor")
            {
                officeTitle = "Gubernatorial Candidate";
            }
            else if (item.Office == "Senate")
            {
                officeTitle = item.OfficeName + " Senatorial Candidate";
            }
            else if (item.Office == "Rep")
            {
                officeTitle = item.OfficeName + " House of Rep Candidate";
            }
            else if (item.Office == "StateHouse")
            {
                officeTitle = state + " House of Assembly Candidate (" + item.OfficeName + ")";
            }
            else if (item.Office == "LGA")
            {
                officeTitle = item.OfficeName + " LGA Chairmanship Candidate";
            }
            
            view.FindViewById<TextView>(Resource.Id.lblName).Text = item.FirstName + " " + item.LastName;
            // "FCT" and "Nigeria" are shown as they are, and any other state gets " State"
            // appended.
            view.FindViewById<TextView>(Resource.Id.lblState).Text = item.State == "FCT" || item.State == "Nigeria" ? item.State : item.State + " State";
            view.FindViewById<TextView>(Resource.Id.lblOffice).Text = officeTitle;
            view.FindViewById<TextView>(Resource.Id.lblParty).Text = item.Party;
            Refractored.Controls.CircleImageView imageView = view.FindViewById<Refractored.Controls.CircleImageView>(Resource.Id.imageViewProfile);

            if (!string.IsNullOrEmpty(item.Image))
            {
                try
                {
                    // Image holds the photo as Base64 text. A decode failure shows the default
                    // picture, as a row without an image does.
                    byte[] imageBytes = Base64.Decode(item.Image, Base64Flags.Default);
                    imageView.SetImageBitmap(BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length));
                    imageBytes = null;
                }
                catch
                {
                    imageView.SetImageResource(Resource.Drawable.pf_2);
                }
                finally
                {
                    // Forces a collection after each photo decode, whether the decode worked or
                    // not.
                    GC.Collect();
                }
            }
            else
            {
                imageView.SetImageResource(Resource.Drawable.pf_2);
            }
            return view;
        }
        public void Add(NgProfile item)
        {
            items.Add(item);
            NotifyDataSetChanged();
        }

        public void Clear()
        {
            items.Clear();
            NotifyDataSetChanged();
        }
        public void Remove(NgProfile item)
        {
            // Removes the first item equal to the argument; with no match the list is unchanged,
            // but the view is still notified.
            items.Remove(item);
            NotifyDataSetChanged();
        }
    }

    /// <summary>
    /// Portrait only. The listed configuration changes are handled by the activity instead of
    /// recreating it, so a size or orientation change does not run OnCreate and LoadProfile again.
    /// </summary>
    [Activity(Label = "Profile", Icon = "@drawable/logo", Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class ProfileActivity : AppCompatActivity
    {
        private TextView lblName, lblOffice, lblLoading, lblFund;
        private ImageView imgProfile;
        private RelativeLayout rlRoot;

        /// <summary>
        /// Wires the buttons and caches the views before LoadProfile runs, since LoadProfile writes
        /// to those fields. LoadProfile is async void, so OnCreate returns before the profile
        /// arrives.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Profile);

            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            ImageView btnBack = FindViewById<ImageView>(Resource.Id.btnBack);

            btnBack.Click += (s, arg) =>
            {
                this.OnBackPressed();
            };
            rlRoot = FindViewById<RelativeLayout>(Resource.Id.rlRoot);
            TextView btnAbout = FindViewById<TextView>(Resource.Id.lblAbout);

            // About and Manifesto open the same AboutActivity with no extras. The choice is passed
            // only through the static Tools.thisAbout, with Tools.thisEvent set to null.
            btnAbout.Click += (s, arg) =>
            {
                Tools.thisAbout = "About";
                Tools.thisEvent = null;
                var intentAbout = new Intent(this, typeof(AboutActivity));
                StartActivity(intentAbout);
            };
            TextView btnManifesto = FindViewById<TextView>(Resource.Id.lblManifesto);

            btnManifesto.Click += (s, arg) =>
            {
                Tools.thisAbout = "Manifesto";
                Tools.thisEvent = null;
                var intentManifesto = new Intent(this, typeof(AboutActivity));
                StartActivity(intentManifesto);
            };

            lblFund = FindViewById<TextView>(Resource.Id.lblFund);

            // Opens the funding page in whatever app handles a view intent. Any exception from
            // StartActivity, such as no app being able to open it, shows the toast instead.
            lblFund.Click += (s, arg) =>
            {
                var uri = Uri.Parse("https://campaign.example/fund-your-candidate/");
                var intent = new Intent(Intent.ActionView, uri);
                try
                {
                    StartActivity(intent);
                }
                catch
                {
                    Toast.MakeText(this, "Cannot access page. Check your connection", ToastLength.Long).Show();
                }
            };
            lblName = FindViewById<TextView>(Resource.Id.lblName);
            lblOffice = FindViewById<TextView>(Resource.Id.lblOffice);
            lblLoading = FindViewById<TextView>(Resource.Id.lblLoading);
            imgProfile = FindViewById<ImageView>(Resource.Id.imageViewProfile);

            LoadProfile();
        }

        private async void LoadProfile()
        {
            string profId = Tools.nowProfileID;
            NgProfile prof;
            // A failed query, or no row with the id, hides the loading label and shows a toast.
            try
            {
                var profile = await DataTools.ProfileTable.Where(item => item.Id == profId).ToListAsync();
                // Taking element 0 of an empty list throws, so a missing id ends in the catch
                // below. If more than one row matches, the first is used.
                prof = profile[0];
            }
            catch
            {
                lblLoading.Visibility = ViewStates.Gone;
                Toast.MakeText(this, "Could not load profile, check your connection", ToastLength.Short).Show();
                return;
            }

            // Must be set before getImage, which takes the blob and file name from
            // Tools.thisProfile.ImageUrl.
            Tools.thisProfile = prof;

            lblName.Text = prof.FirstName + " " + prof.LastName;
            lblFund.Text = "Fund " + prof.FirstName + " " + prof.LastName;

            var office = prof.Office;
            var state = prof.State;

            // Same mapping as the adapter, except that Governor titles are prefixed with the
            // state. For example, Governor with State "Kano" gives "Kano State Gubernatorial
            // Candidate". An unmatched Office leaves lblOffice as the layout set it.
            if (office == "President" && prof.OfficeName == "VP")
            {
                lblOffice.Text = "Vice Presidential Candidate";
            }
            else if (office == "President")
            {
                lblOffice.Text = "Presidential Candidate";
            }
            else if (office == "Senate")
            {
                lblOffice.Text = prof.OfficeName + " Senatorial Candidate";
            }
            else if (office == "Rep")
            {
                lblOffice.Text = prof.OfficeName + " House of Rep Candidate";
            }
            else if (office == "Governor" && prof.OfficeName == "Deputy")
            {
                lblOffice.Text = state + " State Deputy Gubernatorial Candidate";
            }
            else if (office == "Governor")
            {
                lblOffice.Text = state + " State Gubernatorial Candidate";
            }
            else if (office == "StateHouse")
            {
                lblOffice.Text = state + " State House of Assembly Candidate (" + prof.OfficeName + ")";
            }
            else if (office == "LGA")
            {
                lblOffice.Text = prof.OfficeName + " LGA Chairmanship Candidate";
            }

            // Image only decides whether a photo exists; the photo itself is fetched by ImageUrl.
            // The loading label stays visible until getImage or the permission result hides it.
            if (!string.IsNullOrEmpty(prof.Image))
            {
                if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                {
                    getImage();
                }
                else
                {
                    RequestPermission();
                }
            }
            else
            {
                lblLoading.Visibility = ViewStates.Gone;

            }
        }

        private void RequestPermission()
        {
            // When a rationale is due, the request waits until the user taps OK on a snackbar that
            // stays up indefinitely. Both branches use request code 1, which
            // OnRequestPermissionsResult checks.
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteExternalStorage))
            {
                var requiredPermissions = new String[] { Android.Manifest.Permission.WriteExternalStorage };
                Snackbar.Make(rlRoot, "This is necessary to save and display images", Snackbar.LengthIndefinite).SetAction("OK", obj => {
                    ActivityCompat.RequestPermissions(this, requiredPermissions, 1);
                }).Show();
            }
            else
            {
                ActivityCompat.RequestPermissions(this, new String[] { Android.Manifest.Permission.WriteExternalStorage }, 1);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, String[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == 1)
            {
                // A denial, or an empty result from a cancelled dialog, only hides the loading
                // label, so the layout's default image stays.
                if ((grantResults.Length == 1) && (grantResults[0] == Android.Content.PM.Permission.Granted))
                {
                    getImage();
                }
                else
                {
                    lblLoading.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        /// <summary>
        /// Uses ImageUrl both as the blob name and as the cache file name inside the folder, so a
        /// photo downloaded once is read from disk on later visits.
        /// </summary>
        private void getImage()
        {
            var path = Tools.thisProfile.ImageUrl;

            var MyDir = new File(
                     Android.OS.Environment.GetExternalStoragePublicDirectory(
                         Android.OS.Environment.DirectoryPictures), "TakeItBack");

            if (!MyDir.Exists())
            {
                Directory.CreateDirectory(MyDir.Path);
            }

            try
            {
                var existingFile = new File(MyDir, path);
                if (existingFile.Exists())
                {
                    // Cache hit: decodes the saved file on the UI thread and needs no network.
                    Bitmap bitmap = BitmapFactory.DecodeFile(existingFile.Path);
                    imgProfile.SetImageBitmap(bitmap);
                    lblLoading.Visibility = ViewStates.Gone;
                    GC.Collect();
                }
                else
                {
                    // The download runs off the UI thread, so every view change and the file write
                    // go through RunOnUiThread.
                    var thread = new Thread(new ThreadStart(
                                async () =>
                                {
                                    try
                                    {
                                        var imageAsBytes = await LoadBlobBytesAsync(path);
                                        RunOnUiThread(
                                            () =>
                                            {
                                                // Shows the downloaded bytes and saves them
                                                // re-encoded as JPEG at quality 100 under the same
                                                // name, so the next visit takes the cache branch
                                                // above.
                                                Bitmap bitmap = BitmapFactory.DecodeByteArray(imageAsBytes, 0, imageAsBytes.Length);
                                                imgProfile.SetImageBitmap(bitmap);
                                                using (var file = new File(MyDir, path))
                                                using (var os = new FileStream(file.Path, FileMode.CreateNew))
                                                {
                                                    bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, os);
                                                    os.Close();
                                                }
                                                lblLoading.Visibility = ViewStates.Gone;
                                                GC.Collect();
                                            });
                                    }
                                    catch
                                    {
                                        // Any failure in the download or in LoadBlobBytesAsync
                                        // hides the loading label and shows a toast, leaving the
                                        // default image.
                                        RunOnUiThread(() =>
                                        {
                                            lblLoading.Visibility = ViewStates.Gone;
                                            Toast.MakeText(this, "Could not load image, check your connection", ToastLength.Short).Show();
                                        });
                                    }
                                }));
                    thread.Start();
                }
            }
            catch
            {

            }
            finally
            {
                GC.Collect();
            }
        }

        /// <summary>
        /// Reads the connection string from the blob_connection string resource, opens the "tib"
        /// container, and downloads the named blob into a buffer of exactly its size. For example,
        /// a 48,000-byte blob gives a 48,000-byte array.
        /// </summary>
        public async Task<byte[]> LoadBlobBytesAsync(string blobName)
        {
            string connectionString = GetString(Resource.String.blob_connection);

            // Retrieve storage account from connection string
            CloudStorageAccount storageAccount = CloudStorageAccount.Parse(connectionString);

            // Create blob client
            CloudBlobClient blobClient = storageAccount.CreateCloudBlobClient();

            // Get reference to image blob
            CloudBlobContainer container = blobClient.GetContainerReference("tib");
            CloudBlockBlob blob = container.GetBlockBlobReference(blobName);
            // Loads the blob's properties from the service, so Properties.Length below holds the
            // real size used to allocate the buffer.
            await blob.FetchAttributesAsync();

            // Grab a bytes (thumbnail, displayed on list)
            byte[] target = new byte[blob.Properties.Length];
            await blob.DownloadToByteArrayAsync(target, 0);

            return target;
        }

        /// <summary>
        /// Closes this activity; the back image in OnCreate also goes through here.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
        }
    }
}
