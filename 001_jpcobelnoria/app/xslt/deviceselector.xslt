<?xml version="1.0" encoding="utf-8"?>
<!-- One row of the device selector: a radio SelectedDevice whose value is the UUID, and the name. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html"/>
  <xsl:template match="/">
        <tr>
          <td class="t_line07">
            <input type="radio" name="SelectedDevice" value="{/Root/UUID}" /><xsl:value-of select="/Root/DeviceName"/>
          </td>
          <td class="t_line01 no_img"><xsl:value-of select="/Root/UUID"/></td>
          <td class="t_line01 no_img"><xsl:value-of select="/Root/General/OSVersion"/></td>
        </tr>
  </xsl:template>
</xsl:stylesheet>
