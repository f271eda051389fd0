/*
 * Returns a new, empty XnaPanel for any panel node; none of the node's attributes or children are
 * read here.
 */
using ca.talvetec.xml;
using ca.talvetec.xna;
using ca.talvetec.io;
using ca.talvetec.data;
using ca.talvetec.view;
using ca.talvetec.view.mvc;
using ca.talvetec.resource;
using ca.talvetec.ui;
using ca.talvetec.xna.ui;
using ca.talvetec.xna.controls;

namespace ca.talvetec.ui
{
    public static class PanelLoader
    {
        public static XnaPanel Load(XmlNode node, DataObject resource)
        {
            return new XnaPanel();
        }
    }
}
