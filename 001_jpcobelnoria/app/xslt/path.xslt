<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <!-- The path of the context element below Root as the master form names it: A/B, A_2 for the 2nd A. -->
  <xsl:template name="path">
    <xsl:for-each select="ancestor-or-self::*[parent::*]">
      <xsl:variable name="name" select="name()"/>
      <xsl:if test="position() &gt; 1">/</xsl:if>
      <xsl:value-of select="$name"/>
      <xsl:if test="preceding-sibling::*[name() = $name]">_<xsl:value-of select="count(preceding-sibling::*[name() = $name]) + 1"/></xsl:if>
    </xsl:for-each>
  </xsl:template>
  <!-- The text of the given element, a list's values separated by spaces, as a quoted CSV cell. -->
  <xsl:template name="value">
    <xsl:param name="node" select="."/>
    <xsl:call-template name="quote">
      <xsl:with-param name="text">
        <xsl:for-each select="$node//text()[normalize-space()]">
          <xsl:if test="position() &gt; 1"><xsl:text> </xsl:text></xsl:if>
          <xsl:value-of select="normalize-space()"/>
        </xsl:for-each>
      </xsl:with-param>
    </xsl:call-template>
  </xsl:template>
  <!-- The text as a CSV cell: in quotes, each quote doubled. -->
  <xsl:template name="quote">
    <xsl:param name="text"/>
    <xsl:param name="open" select="'&quot;'"/>
    <xsl:value-of select="$open"/>
    <xsl:choose>
      <xsl:when test="contains($text, '&quot;')">
        <xsl:value-of select="concat(substring-before($text, '&quot;'), '&quot;&quot;')"/>
        <xsl:call-template name="quote">
          <xsl:with-param name="text" select="substring-after($text, '&quot;')"/>
          <xsl:with-param name="open" select="''"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise><xsl:value-of select="concat($text, '&quot;')"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
