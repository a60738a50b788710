/*
 * Callbacks an image source raises on its host: image arrival, device loss, device preparation,
 * live start and stop, and each stage of a property update.
 */
using System;
using BRARERIX.Image;

namespace ImageSource
{
   public interface ImageSourceEventContext
    {
        void OnImageReady(ImageReadyEventArgs e);

        void OnDeviceLost(DeviceLostEventArgs e);

        void OnDevicePrepare();

        void OnDevicePrepared();
        void OnLiveStart();

        void OnLiveStarted();

        void OnLiveStop();

        void OnPropertyInvalid(PropertyUpdateEventArgs e);

        void OnPropertyBeforeChange(PropertyUpdateEventArgs e);

        void OnPropertyChanging(PropertyUpdateEventArgs e);

        void OnPropertyChanged(PropertyUpdateEventArgs e);
    }


    
}
