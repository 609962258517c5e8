/*
 * Drives a one-page OCR flow. The user takes or picks a photo, the platform crops it, the cropped
 * bytes are uploaded to an OCR server, the returned key is used to fetch the recognized text, and
 * that text can then be shared. Each stage has a screen method that sets all eleven visibility
 * flags together and, except for the progress screen, records currentPage. SetCurrentPageCommand
 * uses currentPage to step back one stage. Steps pass state through the picked MediaFile,
 * ResponseKey from the upload and Response from the OCR call. The new-scan, OCR, camera and
 * gallery commands first check connectivity.
 */
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Newtonsoft.Json;
using ReactiveUI;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Input;
using Xamarin.Forms;
using XCrossCropImage;
using XCrossCropImage.SourceCode.DPServices;

namespace XCrossCropImage.SourceCode

{
	public class MainPageViewModel : ReactiveObject
	{
		/// <summary>
		/// The OCR_SERVER environment variable wins when set, otherwise the built-in default is
		/// used; both endpoints below are built from it once, when the type loads.
		/// </summary>
		private static readonly string OCR_SERVER = Environment.GetEnvironmentVariable("OCR_SERVER") ?? "https://textscan.example:4343";
		private static readonly string UPLOAD_IMAGE = OCR_SERVER + "/upload";
		/// <summary>
		/// The key returned by the upload is appended directly after src=.
		/// </summary>
		private static readonly string GET_OCR = OCR_SERVER + "/do_ocr?src=";
		/// <summary>
		/// One HttpClient is shared by every instance and every request.
		/// </summary>
		private static readonly HttpClient httpClient = new HttpClient();
		/// <summary>
		/// The last taken or picked photo. It is disposed when the upload fails, when the crop
		/// yields nothing, or when the preview stream is opened.
		/// </summary>
		private MediaFile file;
		ImageSource _avatarImageSource;
		string _response = "Default Value";
		string _responseKey = "Default Value";
		string _welcomeText = "Default Value";
		string _instructionText = "Take photo or import from Gallery";
		string _shareInstructionText = "Now you can Share";
		bool _isImageVisible;
		bool _isLogoVisible;
		bool _isResponseVisible;
		bool _isPhotoButtonVisible = true;
		bool _isGalleryButtonVisible =true;
		bool _uploadingImage;
		bool _isOcrButtonVisible;
		bool _isWelcomeTextVisible;
		bool _isInstructionTextVisible;
		bool _isNewButtonVisible;
		bool _isShareButtonVisible;
		PageService ps = new PageService();
		/// <summary>
		/// The flow's stages. Back navigation handles only the first four; PROGRESS and CROP match
		/// no case there.
		/// </summary>
		public enum ActivePage
		{
			WELCOMESCREEN = 0,
			IMPORTSCREEN = 1,
			OCRSCREEN = 2,
			SHARESCREEN = 3,
			PROGRESS = 4,
			CROP = 5
		};
		public ActivePage currentPage;

		/// <summary>
		/// Wires each command to its handler, then shows the welcome stage so the flags and
		/// currentPage start in agreement.
		/// </summary>
		public MainPageViewModel()
		{
			TakePhotoCommand = new Command(TakePhotoCommandAction);
			ChoosePhotoCommand = new Command(ChoosePhotoCommandAction);
			GetOcrResultCommand = new Command(GetOcrResultCommandAction);
			NewOcrCommand = new Command(NewOcrCommandAction);
			ShareTxtCommand = new Command(ShareTxtCommandAction);
			AboutCommand = new Command(AboutCommandAction);
			SetCurrentPageCommand = new Command(SetCurrentPageCommandAction);
			WelcomeScreen();
		}

		public ICommand NewOcrCommand { private set; get; }
		/// <summary>
		/// Starts a new scan by returning to import, which also clears the old key and text. When
		/// offline it only shows a toast.
		/// </summary>
		private void NewOcrCommandAction()
		{
			if (CrossConnectivity.Current.IsConnected) //internet available 
			{
				ImportImageScrren();
			}

			else
			{
				DependencyService.Get<IShare>().ShowToast("Check your internet Connection!");
			}
		}

		public ICommand GetOcrResultCommand { private set; get; }
		/// <summary>
		/// Fetches the text for ResponseKey. It shows the busy stage, calls do_ocr, reads the body
		/// as JSON for NewOcrResponse and, on success, shows the share stage.
		/// </summary>
		private async void GetOcrResultCommandAction()
		{
			if (CrossConnectivity.Current.IsConnected) //internet available 
			{
				try
				{
					ProgressScreen();
					var httpResponse = await httpClient.GetAsync(GET_OCR + ResponseKey);
					// A non-success status throws here and lands in the catch, as network and JSON
					// errors do. A null deserialized result also throws at result.response.
					httpResponse.EnsureSuccessStatusCode();
					var resultJson = await httpResponse.Content.ReadAsStringAsync();

					NewOcrResponse result = JsonConvert.DeserializeObject<NewOcrResponse>(resultJson);
					// Passes through the Response setter, so empty or whitespace text is stored as
					// "No OCR output".
					Response = result.response;
					ShareScreen();

				}
				catch (Exception)
				{
					// Back to the OCR screen, where the same key can be tried again.
					OcrScreen();
					DependencyService.Get<IShare>().ShowToast("OCR failed, try again!");
				}
			}
			else
			{
				DependencyService.Get<IShare>().ShowToast("Check your internet Connection!");
			}

		}

		public ICommand ShareTxtCommand { private set; get; }
		private void ShareTxtCommandAction()
		{
			// Shares whatever Response holds, including the placeholder text.
			DependencyService.Get<IShare>().Share(Response);
		}

		public ICommand TakePhotoCommand { private set; get; }
		/// <summary>
		/// Camera path: capture, crop on the platform, upload the crop as multipart form data, then
		/// show the OCR stage with the cropped preview.
		/// </summary>
		private async void TakePhotoCommandAction()
		{
			if (CrossConnectivity.Current.IsConnected) //internet available 
			{

				await CrossMedia.Current.Initialize();

				
				// Without a usable camera it returns silently and leaves the current stage
				// unchanged.
				if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
				{
					return;
				}
				// The CROP stage shows the busy state while the camera and cropper run.
				CropScreen();
				file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
				{
					SaveToAlbum = true,
					Directory = "Puthi",
					Name = "image.jpg",
					DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,

				});

				// A cancelled capture returns null, so the flow goes back to import.
				if (file == null)
				{
					ImportImageScrren();
					return;
				}
				
				byte[] cropedBytes = null;
				try
				{
					cropedBytes = await CrossXMethod.Current.CropImageFromOriginalToBytes(file.Path);
				}
				catch (Exception)
				{
					throw;
				}

				// Null bytes from the cropper mean there is no crop; the else branch returns to
				// import and releases the photo.
				if (cropedBytes != null)
				{
					ProgressScreen();
					ByteArrayContent imageContent = new ByteArrayContent(cropedBytes);
					imageContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");
					// The image is sent as the only form-data part, named sampleFile, with a fixed
					// jpg file name.
					imageContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "sampleFile", FileName = "my_uploaded_image.jpg" };
					MultipartFormDataContent formData = new MultipartFormDataContent("---8d0f01e6b3b5dafaaadaad");
					formData.Add(imageContent);
					try
					{
						var httpResponse = await httpClient.PostAsync(UPLOAD_IMAGE, formData);
						httpResponse.EnsureSuccessStatusCode();
						// The whole response body is kept as the key for the later OCR request.
						ResponseKey = await httpResponse.Content.ReadAsStringAsync();
					}
					catch (Exception)
					{
						// On failure it goes back to import, which clears the key and text, then
						// releases the photo and shows a toast.
						ImportImageScrren();
						file.Dispose();
						DependencyService.Get<IShare>().ShowToast("Upload failed, try again!");
						return;
					}
					OcrScreen();
					// The preview reads from the cropped bytes, not the original file. Each time
					// the view opens the stream, a new MemoryStream is made and the photo file is
					// disposed.
					AvatarImageSource = ImageSource.FromStream(() =>
					  {
						  var stream = new System.IO.MemoryStream(cropedBytes);
						  file.Dispose();
						  return stream;
					  });
				}

				else
				{
					ImportImageScrren();
					file.Dispose();
				}
			}

			else
			{
				DependencyService.Get<IShare>().ShowToast("Check your internet Connection!");
			}
		}

		public ICommand ChoosePhotoCommand { private set; get; }
		/// <summary>
		/// Gallery path. It follows the same crop, upload and preview sequence as the camera path,
		/// but picking and cropping share one try.
		/// </summary>
		private async void ChoosePhotoCommandAction()
		{
			if (CrossConnectivity.Current.IsConnected)
			{

				await CrossMedia.Current.Initialize();
				if (!CrossMedia.Current.IsPickPhotoSupported)
				{
					return;
				}

				byte[] cropedBytes = null;
				try
				{
					file = await CrossMedia.Current.PickPhotoAsync();
					if (file == null)
					{
						ImportImageScrren();
						return;
					}
					cropedBytes = await CrossXMethod.Current.CropImageFromOriginalToBytes(file.Path);
				}
				catch (Exception)
				{
					// After this toast cropedBytes is still null, so the flow falls into the else
					// branch below and returns to import.
					DependencyService.Get<IShare>().ShowToast("Could not open the photo!");
				}

				// Null bytes send the user back to import.
				if (cropedBytes != null)
				{
					ProgressScreen();
					ByteArrayContent imageContent = new ByteArrayContent(cropedBytes);
					imageContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");
					imageContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "sampleFile", FileName = "my_uploaded_image.jpg" };
					MultipartFormDataContent formData = new MultipartFormDataContent("---8d0f01e6b3b5dafaaadaad");
					formData.Add(imageContent);
					try
					{
						var httpResponse = await httpClient.PostAsync(UPLOAD_IMAGE, formData);
						httpResponse.EnsureSuccessStatusCode();
						ResponseKey = await httpResponse.Content.ReadAsStringAsync();
					}
					catch (Exception)
					{
						ImportImageScrren();
						file.Dispose();
						DependencyService.Get<IShare>().ShowToast("Upload failed, try again!");
						return;
					}
					OcrScreen();
					AvatarImageSource = ImageSource.FromStream(() =>
					  {
						  var stream = new System.IO.MemoryStream(cropedBytes);
						  file.Dispose();
						  return stream;
					  });
				}
				else
				{
					ImportImageScrren();
					// The null-conditional covers the case where no photo has been stored yet and
					// picking threw before assigning file.
					file?.Dispose();
				}
			}

			else
			{
				DependencyService.Get<IShare>().ShowToast("Check your internet Connection!");
			}

		}

		public ICommand AboutCommand { private set; get; }
		/// <summary>
		/// Pushes the About page through the PageService wrapper.
		/// </summary>
		private async void AboutCommandAction()
		{
			await ps.PushAsync(new About());
		}
	
		/// <summary>
		/// Each property below changes its field and raises a change notification only when the new
		/// value differs from the old one.
		/// </summary>
		public ImageSource AvatarImageSource
		{
			set
			{ this.RaiseAndSetIfChanged(ref _avatarImageSource, value); }
			get { return _avatarImageSource; }
		}


		/// <summary>
		/// Blank input is stored as the placeholder. For example, after ImportImageScrren sets "",
		/// Response reads "No OCR output" rather than empty.
		/// </summary>
		public string Response
		{
			set
			{
				// A null value counts as blank.
				if(value == null || value.Trim() == "")
				value = "No OCR output";

				this.RaiseAndSetIfChanged(ref _response, value);
			}
			get { return _response; }
		}

		/// <summary>
		/// Holds the raw upload response body. ImportImageScrren resets it to empty.
		/// </summary>
		public string ResponseKey
		{
			set
			{ this.RaiseAndSetIfChanged(ref _responseKey, value); }
			get { return _responseKey; }
		}
		public string WelcomeText
		{
			set
			{ this.RaiseAndSetIfChanged(ref _welcomeText, value); }
			get { return _welcomeText; }
		}
		public string InstructionText
		{
			set
			{ this.RaiseAndSetIfChanged(ref _instructionText, value); }
			get { return _instructionText; }
		}
		public string ShareInstructionText
		{
			set
			{ this.RaiseAndSetIfChanged(ref _shareInstructionText, value); }
			get { return _shareInstructionText; }
		}

		public bool IsImageVisible
		{
			set
			{ this.RaiseAndSetIfChanged(ref _isImageVisible, value); }
			get { return _isImageVisible;  }
		}
		public bool IsLogoVisible
		{
			set
			{ this.RaiseAndSetIfChanged(ref _isLogoVisible, value); }
			get { return _isLogoVisible;  }
		}
		public bool IsResponseVisible
		{
			set
			{ this.RaiseAndSetIfChanged(ref _isResponseVisible, value); }
			get { return _isResponseVisible; }
		}
		public bool IsPhotoButtonVisible
		{
			set
			{ this.RaiseAndSetIfChanged(ref _isPhotoButtonVisible, value); }
			get { return _isPhotoButtonVisible; }
		}
		public bool IsGalleryButtonVisible
		{
			set
			{ this.RaiseAndSetIfChanged(ref _isGalleryButtonVisible, value); }
			get { return _isGalleryButtonVisible; }
		}
		/// <summary>
		/// The busy flag: true on the progress and crop stages, false on every other stage.
		/// </summary>
		public bool UploadingImage
		{
			set
			{ this.RaiseAndSetIfChanged(ref _uploadingImage, value); }
			get { return _uploadingImage; }
		}

		public bool IsOcrButtonVisible
		{
			set
			{ this.RaiseAndSetIfChanged(ref _isOcrButtonVisible, value); }
			get { return _isOcrButtonVisible; }
		}

		public bool IsWelcomeTextVisible
		{
			set
			{ this.RaiseAndSetIfChanged(ref _isWelcomeTextVisible, value); }
			get { return _isWelcomeTextVisible; }
		}
		public bool IsInstructionTextVisible
		{
			set
			{ this.RaiseAndSetIfChanged(ref _isInstructionTextVisible, value); }
			get { return _isInstructionTextVisible; }
		}
		public bool IsNewButtonVisible
		{
			set
			{ this.RaiseAndSetIfChanged(ref _isNewButtonVisible, value); }
			get { return _isNewButtonVisible; }
		}
		public bool IsShareButtonVisible
		{
			set
			{ this.RaiseAndSetIfChanged(ref _isShareButtonVisible, value); }
			get { return _isShareButtonVisible; }
		}
		public ICommand SetCurrentPageCommand;
		/// <summary>
		/// Steps back one stage from currentPage. Welcome closes the app, import goes to welcome,
		/// OCR goes to import and clears the key, and share goes back to OCR with the same key, so
		/// OCR can run again. Because ProgressScreen leaves currentPage unchanged, pressing back
		/// during the OCR request acts as if on the OCR stage. During an upload started from the
		/// camera, currentPage stays CROP and back does nothing.
		/// </summary>
		private void SetCurrentPageCommandAction()
		{
			switch (currentPage) 
			{
				case ActivePage.WELCOMESCREEN:  
					DependencyService.Get<IShare>().CloseApp();
					break;
				case ActivePage.IMPORTSCREEN: 
					WelcomeScreen();
					break;

				case ActivePage.OCRSCREEN: 
					ImportImageScrren();
					break;

				case ActivePage.SHARESCREEN: 
					OcrScreen();
					break;
			}
		}
		/// <summary>
		/// Shows the recognized text with the share and new buttons; the preview and import buttons
		/// are hidden.
		/// </summary>
		private void ShareScreen()
		{
			IsImageVisible = false;
			IsPhotoButtonVisible = false;
			IsGalleryButtonVisible = false;
			IsNewButtonVisible = true;
			IsResponseVisible = true;
			IsShareButtonVisible = true;
			IsLogoVisible = false;
			IsWelcomeTextVisible = false;
			IsInstructionTextVisible = false;
			UploadingImage = false;
			IsOcrButtonVisible = false;
			currentPage =ActivePage.SHARESCREEN;
		}

		/// <summary>
		/// Shows the cropped preview with the OCR and new buttons.
		/// </summary>
		private void OcrScreen()
		{
			IsImageVisible = true;
			IsPhotoButtonVisible = false;
			IsGalleryButtonVisible = false;
			IsNewButtonVisible = true;
			IsResponseVisible = false;
			IsShareButtonVisible = false;
			IsLogoVisible = false;
			IsWelcomeTextVisible = false;
			IsInstructionTextVisible = false;
			UploadingImage = false;
			IsOcrButtonVisible = true;
			currentPage =ActivePage.OCRSCREEN;
		}

		/// <summary>
		/// Busy stage: only the logo and UploadingImage are on. currentPage keeps its previous
		/// value.
		/// </summary>
		private void ProgressScreen()
		{
			IsImageVisible = false;
			IsPhotoButtonVisible = false;
			IsGalleryButtonVisible = false;
			IsNewButtonVisible = false;
			IsResponseVisible = false;
			IsShareButtonVisible = false;
			IsLogoVisible = true;
			IsWelcomeTextVisible = false;
			IsInstructionTextVisible = false;
			UploadingImage = true;
			IsOcrButtonVisible = false;
		}

		/// <summary>
		/// Import stage: shows the photo and gallery buttons and the instructions. It also clears
		/// ResponseKey and Response, so a scan started from here never reuses an old key.
		/// </summary>
		private void ImportImageScrren()
		{
			IsImageVisible = false;
			IsPhotoButtonVisible = true;
			IsGalleryButtonVisible = true;
			IsNewButtonVisible = false;
			IsResponseVisible = false;
			IsShareButtonVisible = false;
			IsLogoVisible = false;
			IsWelcomeTextVisible = false;
			IsInstructionTextVisible = true;
			UploadingImage = false;
			IsOcrButtonVisible = false;
			currentPage = ActivePage.IMPORTSCREEN;
			ResponseKey = "";
			Response = "";

		}

		/// <summary>
		/// Shows the logo, the welcome text and the new button.
		/// </summary>
		private void WelcomeScreen()
		{

			IsImageVisible = false;
			IsPhotoButtonVisible = false;
			IsGalleryButtonVisible = false;
			IsNewButtonVisible = true;
			IsResponseVisible = false;
			IsShareButtonVisible = false;
			IsLogoVisible = true;
			IsWelcomeTextVisible = true;
			IsInstructionTextVisible = false;
			UploadingImage = false;
			IsOcrButtonVisible =false ;
			currentPage = ActivePage.WELCOMESCREEN;
		}
		/// <summary>
		/// Keeps the photo and gallery buttons visible while the busy logo shows, and records CROP,
		/// which back navigation ignores.
		/// </summary>
		private void CropScreen()
		{
			IsImageVisible = false;
			IsPhotoButtonVisible = true;
			IsGalleryButtonVisible = true;
			IsNewButtonVisible = false;
			IsResponseVisible = false;
			IsShareButtonVisible = false;
			IsLogoVisible = true;
			IsWelcomeTextVisible = false;
			IsInstructionTextVisible = false;
			UploadingImage = true;
			IsOcrButtonVisible = false;
			currentPage = ActivePage.CROP;
		}
	}
}
