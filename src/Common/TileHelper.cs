/*
 * Builds live-tile notifications from the platform's XML templates and pushes them to the app's
 * own tile. Each method fetches a template document, fills its text and image elements by
 * position, and sends it through a tile updater. UpdateTileWithImage also merges a second
 * template's binding into the first, so one notification covers two tile sizes. ClearTile resets
 * the tile.
 */
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace ZalteTec.Common
{
    public class TileHelper
    {
        public static void UpdateTileWithImage(string imageSrc, string text)
        {
            var tileXml = TileUpdateManager.GetTemplateContent(TileTemplateType.TileSquarePeekImageAndText01);
            var textNodes = tileXml.GetElementsByTagName("text");
            textNodes[0].AppendChild(tileXml.CreateTextNode("This tile notification uses imageLocation  images"));
            var imageNodes = tileXml.GetElementsByTagName("image");
            var imageElement = (XmlElement)imageNodes[0];
            imageElement.SetAttribute("src", imageSrc);
            imageElement.SetAttribute("alt", "Image description");

            //如果要添加square的  可以自己去构造一个TileSquareImage类型的xml
            //取出它的binding元素  
            //然后通过tileXml.ImportNode导入
            //调用tileXml.GetElementsByTagName("visual")[0].AppendChild方法关联起来
            var squareTile = TileUpdateManager.GetTemplateContent(TileTemplateType.TileSquareImage);
            var squarImageNodes = squareTile.GetElementsByTagName("image");
            var squareImageElement = (XmlElement)squarImageNodes[0];
            squareImageElement.SetAttribute("src", imageSrc);
            squareImageElement.SetAttribute("alt", "Image description");

            // A node from another XmlDocument must be imported before it can be appended; true
            // copies its whole subtree, including the image attributes set above.
            var importedNode = tileXml.ImportNode(squareTile.GetElementsByTagName("binding")[0], true);
            // With two binding elements under visual, the tile can use whichever one matches its
            // current size.
            tileXml.GetElementsByTagName("visual")[0].AppendChild(importedNode);

            var notification = new TileNotification(tileXml);
            TileUpdateManager.CreateTileUpdaterForApplication().Update(notification);
        }

        public static void ShowSongTile(string imageUrl,params string[] showTexts)
        {
            var tileTemplateType = TileTemplateType.TileWideSmallImageAndText02;
            var tileXml = TileUpdateManager.GetTemplateContent(tileTemplateType);
            var textNodes = tileXml.GetElementsByTagName("text");
            // Stops at the shorter of the two lengths, so extra texts are dropped and unfilled
            // template lines stay empty.
            for (int i = 0; i < textNodes.Length && i < showTexts.Length; i++)
            {
                string showText = showTexts[i];
                textNodes.Item((uint) i).AppendChild(tileXml.CreateTextNode(showText));
            }
            var imageNodes = tileXml.GetElementsByTagName("image");
            for (int i = 0; i < imageNodes.Length; i++)
            {
                var imageElement =
                    (XmlElement) imageNodes.Item((uint) i);
                string tempSrc = imageUrl;
                // An empty imageUrl falls back to the default tile image, and a null one throws
                // here.
                if (tempSrc.Equals(string.Empty))
                {
                    tempSrc = ImageHelper.GetDefaultTileImage();
                }
                imageElement.SetAttribute("src", tempSrc);
            }

            var binding = (XmlElement)tileXml.GetElementsByTagName("binding").Item(0);
            // Sets the tile to show the app name as its branding.
            binding.SetAttribute("branding", "Name");

            var tileNotifi = new TileNotification(tileXml);
            TileUpdateManager.CreateTileUpdaterForApplication().Update(tileNotifi);
        }

        public static void ClearTile()
        {
            // Removes the current notification so the tile returns to its default content.
            TileUpdateManager.CreateTileUpdaterForApplication().Clear();
        }
    }
}
