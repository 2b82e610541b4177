/*
 * Captures one PNG screenshot from the game camera when Prepare runs and writes it on WriteToFile;
 * Success is always true.
 */
using System;
using System.IO;
using Brineria.Game.Automation;
using BRARIMEX.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Project.Game.BehaveAutomation.Configs
{
	internal class ScreenshotReport : IAutomationReporter, IInizializable
	{
		private byte[] outputImage;

		public ScreenshotReport()
		{
		}

		public bool Initialized { get; private set; }

		public void Initialize()
		{
			Initialized = true;
		}

		public string ReportName
		{
			get { return "SCREENSHOT"; }
		}

		public bool Success
		{
			get
			{
				return true;
			}
		}

		public bool WriteToFile(string path)
		{
			bool success = false;
			try
			{
				// If Prepare returned early because no camera existed, outputImage is still null,
				// the write throws, and the exception is logged and turned into false.
				File.WriteAllBytes(path + ".png", outputImage);
				success = true;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				success = false;
			}

			return success;
		}

		public void Prepare()
		{
			var cameraControl = CameraControl.Mono;

			if (cameraControl == null)
			{
				return;
			}

			// The camera is moved to a fixed position first, so each capture frames the same view.
			Vector3 position = new Vector3(-805, 622, -237);
			cameraControl.moveTransform.position = position;

			CaptureConfig captureConfig = CaptureConfig.CreateDefaultConfig();

			Texture2D screenshot = captureConfig.TakeScreenshotNow(cameraControl.camera);
			outputImage = screenshot.EncodeToPNG();

		}

		public string GetReport()
		{
			return ReportName;
		}


	}
}
